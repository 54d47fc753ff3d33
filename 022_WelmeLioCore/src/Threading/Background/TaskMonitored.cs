/*
 * Base for tasks that run under a progress Monitor. Execute starts the monitor, runs the derived
 * ExecuteTask with it, and completes the monitor with null on success. On failure it completes the
 * monitor with the exception and rethrows. IsExecuting and Abandon are passed straight to the
 * monitor.
 */
using System;

namespace WelmeLio.Core.Threading.Background
{
    public abstract class TaskMonitored : ITask
	{
		private readonly	Monitor		_monitorProgress;
            
		protected TaskMonitored()
		{
			this._monitorProgress = new Monitor( this );
		}

		/// <summary>
		/// The wrapper subclasses pass their delegate or wrapped task here as the monitor's
		/// executor.
		/// </summary>
		protected TaskMonitored( object objExecutor )
		{
			this._monitorProgress = new Monitor( objExecutor );
		}

		public IMonitored Monitor
		{
			get { return _monitorProgress; }
		}

		protected abstract void ExecuteTask( IMonitor monitor );


		bool ITask.IsExecuting()
        {
            return _monitorProgress.IsExecuting();       
        }

        void ITask.Execute(ITaskManager tmManager, ITaskExecutor teExecutor)
        {
			try
			{
				_monitorProgress.Start();

				ExecuteTask( _monitorProgress );

				_monitorProgress.Complete( null );
			}
			catch ( Exception exError )
			{
				_monitorProgress.Complete( exError );

				// The monitor records the failure first, then the bare throw re-raises it with its
				// stack intact for the task executor.
				throw;
			}
		}

        void ITask.Abandon()
        {
            _monitorProgress.Abandon();
        }
	}
}
