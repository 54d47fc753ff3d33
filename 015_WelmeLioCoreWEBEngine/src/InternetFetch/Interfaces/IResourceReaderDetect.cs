namespace WelmeLio.Core.WEBEngine.InternetFetch.Interfaces
{
	/// <summary>
	/// A reader that only finds out whether the resource exists.
	/// </summary>
	public interface IResourceReaderDetect : IResourceReader
	{
		bool Exists { get; }
	}
}
