namespace WelmeLio.Core.IO.FileSystem.Events
{
	/// <summary>
	/// Handler for the change notices a record tree raises.
	/// </summary>
	public delegate void FileChangeEvent(object sender, FileChangeArgs fcaInfo);
}
