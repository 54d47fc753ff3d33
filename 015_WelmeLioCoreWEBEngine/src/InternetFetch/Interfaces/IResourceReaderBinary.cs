using System.IO;

namespace WelmeLio.Core.WEBEngine.InternetFetch.Interfaces
{
	/// <summary>
	/// A reader whose content is read as bytes once it is open.
	/// </summary>
	public interface IResourceReaderBinary : IResourceReader
	{
		Stream DataStream { get; }
	}
}
