using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Shared;

namespace WelmeLio.Core.WEBEngine.Interfaces
{
	/// <summary>
	/// A queued fetch; Result is null until the task has run.
	/// </summary>
	public interface ISiteFetchTask
	{
		ResultBase Result { get; }
	}
}
