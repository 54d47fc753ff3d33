using WelmeLio.Core.Architecture.Threading;
using WelmeLio.Core.Architecture.Threading.Executor;

namespace WelmeLio.ApplicationCore.Common.Maintenance
{
    using System.Threading;

    /// <summary>
    /// Our specific implementation of a thread queue to execute new tasks on the task queue
    /// </summary>
    public class Dispatcher : ThreadQueue<MaintenanceTask, ExecutorThread<MaintenanceTask>>
    {
        #region Variables

        private readonly ExecutionContextCommon _ecfOwner;
        private bool _bEnabled;
        #endregion

        #region Constructors

        /// <summary>
        /// Lowest priority so maintenance work yields to the rest of the application.
        /// </summary>
        internal Dispatcher(ExecutionContextCommon ecfOwner)
        {
            Thread_Priority = ThreadPriority.Lowest;
            _ecfOwner = ecfOwner;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Returns reference to parent configuration context
        /// </summary>
        public ExecutionContextCommon Owner
        {
            get { return _ecfOwner; }
        }

        /// <summary>
        /// Enabled state of the dispatcher. If in enabled state on changing enabled state will process the current
        /// task list, while a disabled state will prevent the execution of the tasks on the task list.
        /// Changing state from disabled to enabled, will begin processing the current list. 
        /// </summary>
        public bool Enabled
        {
            get { return _bEnabled; }
            set
            {
                // Setting the current value again neither starts nor stops the thread.
                if (value != _bEnabled)
                {
                    _bEnabled = value;

                    if (_bEnabled)
                    {
                        // Enabling with an empty queue starts no thread. QueueTask starts it once
                        // a task arrives.
                        if (TasksQueued > 0)
                        {
                            Thread_Start();
                        }
                    }
                    else
                    {
                        Thread_Stop();
                    }
                }
            }
        }

        #endregion


        #region Public Methods

        /// <summary>
        /// This method is used to schedule new maintenance tasks with the design. The maintenance tasks are
        /// very small units of work to be done when the system is idle. Their is no priority given to
        /// maintenance tasks.
        /// </summary>
        /// <param name="mtAdd">A maintenance task to enqueued</param>
        public void QueueTask(MaintenanceTask mtAdd)
        {
            // Tasks queued while disabled stay in the list until Enabled becomes true.
            Task_List.Push(mtAdd);

            // if the thread is setup and running then ensure that the new item will be started
            if (_bEnabled)
            {
                Thread_Start();
            }
        }

        /// <summary>
        /// Determines if a specific task is currently in the task list and running
        /// </summary>
        /// <typeparam name="T">The type of maintenance task to look for in the queue</typeparam>
        /// <returns>true if the task type specified is in the queue/running a false otherwise</returns>
        public bool IsTaskRunning<T>()
            where T : MaintenanceTask
        {
            return IsTaskInProcess(test => test is T, true);
        }
        /// <summary>
        /// This method allows a selected task to be cancelled from the list.
        /// </summary>
        /// <typeparam name="T">The type of maintenance task to cancel from the queue</typeparam>
        public void CancelTask<T>()
            where T : MaintenanceTask
        {
            KillTask(test => test is T);
        }

        public void ClearTasks()
        {
            // A predicate matching every task, so every queued task is killed.
            KillTask(test => true);
        }

        protected override int OnIdle()
        {
            // Stops the thread once the queue is empty. The next QueueTask while enabled starts it
            // again.
            if (TasksQueued == 0)
            {
                Thread_Stop();
            }

            return base.OnIdle();
        }
        #endregion
    }
}
