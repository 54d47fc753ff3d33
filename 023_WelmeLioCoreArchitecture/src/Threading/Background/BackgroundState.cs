using WelmeLio.Core.Architecture.Threading.Model;

namespace WelmeLio.Core.Architecture.Threading.Background
{
	/// <summary>
	/// Express a background objects current state - for thread synchronisation.
	/// </summary>
	public class BackgroundState : SyncState<BackgroundState.Status>
	{
		/// <summary>
		/// Define all possible background states.
		/// </summary>
		public enum Status
		{
			/// <summary>
			/// Task has been queued, and is waiting for executing thread to become available.
			/// </summary>
			Queued,

			/// <summary>
			/// Task is being executed in separate thread.
			/// </summary>
			Executing,

			/// <summary>
			/// Task has finished execution (normally).
			/// </summary>
			Complete,
			
			/// <summary>
			/// Task has been abandoned, and is no-long being processed by separate thread.
			/// </summary>
			Abandoned,

			/// <summary>
			/// Task is no-longer running due to an error (exception) which interrupted normal execution.
			/// </summary>
			Error
		};

		/// <summary>
		/// Create instance of object.
		/// </summary>
		public BackgroundState()
			: base(Status.Queued)
		{ }
	}
}
