namespace WelmeLio.Core.WEBEngine.InternetFetch.Interfaces
{
	/// <summary>
	/// Reads one resource; the fetch task opens it and closes it when the task ends.
	/// </summary>
	public interface IResourceReader
	{
		string URL { get; }

		void Open();

		void Close();
	}
}
