using WelmeLio.Core.Architecture.Threading.Background;
using WelmeLio.Core.Architecture.Threading.Executor;

namespace WelmeLio.Core.Forms.Background
{
	/// <summary>
	/// The TaskCoordinator's background thread: runs one task at a time and reports each start and
	/// finish back to the coordinator.
	/// </summary>
	internal class Operator : ThreadBackground<ExecutorThread<TaskMonitored>>
	{
		private readonly TaskCoordinator _tcOwner;

		internal Operator(TaskCoordinator tcOwner)
		{
			_tcOwner = tcOwner;
		}

		/// <summary>
		/// Null when no task is running.
		/// </summary>
		public IMonitored CurrentTask
		{
			get { return Executor.CurrentTask?.Monitor; }
		}

		protected override void OnTaskStarting(TaskMonitored task)
		{
			_tcOwner._TaskStarted(task);
		}

		protected override void OnTaskComplete(TaskMonitored task)
		{
			_tcOwner._TaskComplete(task);
		}
	}
}
