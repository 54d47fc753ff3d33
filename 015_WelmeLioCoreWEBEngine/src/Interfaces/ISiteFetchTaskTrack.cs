using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Shared;

namespace WelmeLio.Core.WEBEngine.Interfaces
{
	/// <summary>
	/// The side of a fetch task that its tracker sees.
	/// </summary>
	public interface ISiteFetchTaskTrack
	{
		string TaskUrl { get; }

		ResultBase Result { get; }

		ITracker<ResultBase> Tracker { get; }

		void Abandon();
	}
}
