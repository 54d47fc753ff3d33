namespace WelmeLio.Core.WEBEngine.InternetFetch.Interfaces
{
	/// <summary>
	/// Receives the progress messages of a running fetch task.
	/// </summary>
	public interface ISiteFetchTaskMonitor
	{
		void UpdateMessage(string strMessage);
	}
}
