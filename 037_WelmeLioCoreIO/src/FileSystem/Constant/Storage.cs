namespace WelmeLio.Core.IO.FileSystem.Constant
{
	/// <summary>
	/// How quickly a device's media can be read.
	/// </summary>
	public enum Storage
	{
		/// <summary>Local drives and the like, read without delay.</summary>
		Online,
		/// <summary>Media such as the Internet or tape, that may keep the user waiting.</summary>
		Offline
	}
}
