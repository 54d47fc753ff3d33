using WelmeLio.Core.Architecture.Threading.Model;


namespace WelmeLio.Core.Architecture.Threading
{
	/// <summary>
	/// Describes the state of a Thread.
	/// </summary>
	public class ThreadState : SyncState<ThreadState.Status>
	{
		#region Enum(s)
		/// <summary>
		/// Indicates the values for the States enumeration.
		/// </summary>
		public enum Status
		{
			Starting,
			/// <summary>
			/// Thread is running.
			/// </summary>
			Running,
			/// <summary>
			/// thread is in process of stopping.
			/// </summary>
			Stopping,
			/// <summary>
			/// Thread is stopped.
			/// </summary>
			Stopped
		}
		#endregion

		#region Constructor

		public ThreadState() : base(ThreadState.Status.Stopped)
		{ }
		#endregion Constructor

		public bool IsRunning() => TestState(Status.Running);

		/// <summary>
		/// A state counts as stable only when it is Running or Stopped. Starting and Stopping are
		/// transitional.
		/// </summary>
		public bool IsStable() => TestStateAny(Status.Running, Status.Stopped);
	}
}
