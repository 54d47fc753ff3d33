/*
 * Runs a task by calling the supplied delegate with the task itself, raising a running flag for
 * the length of that call.
 */
using WelmeLio.Core.Architecture.Threading.Model;


namespace WelmeLio.Core.Architecture.Threading.Specialised
{
	public class TaskCallback : ITask
	{
		private readonly TaskCallbackDelegate _delStatusCallback;

		private readonly object _syncLock = new object();
		private bool _bRunning;

		protected TaskCallback(TaskCallbackDelegate delStatusCallback)
		{
			_delStatusCallback = delStatusCallback;
		}

		public bool Running { get {
				lock (_syncLock)
				{
					return _bRunning;
				}
		} }

		protected object SyncObject => _syncLock;

		void ITask.Execute(ITaskManager tmManager, ITaskExecutor teExecutor)
		{
			try
			{
				_bRunning = true;
				_delStatusCallback(this);
			}
			finally
			{
				// Cleared in finally, so a throwing delegate still leaves the task not executing.
				_bRunning = false;
			}
		}

		bool ITask.IsExecuting()
		{
			return _bRunning;
		}

		/// <summary>
		/// Only clears the flag; a delegate call still in progress is not stopped.
		/// </summary>
		void ITask.Abandon()
		{
			lock (_syncLock)
			{
				_bRunning = false;
			}
		}
	}
}
