namespace WelmeLio.Core.WEBEngine.InternetFetch.Interfaces
{
	/// <summary>
	/// A result that accepts the outcome of a detect.
	/// </summary>
	public interface IResourceDetect
	{
		void OnResource(ISiteFetchTaskMonitor taskMonitor, bool bExists);
	}
}
