/*
 * Runs queued background tasks on a dedicated thread owned by a Background instance. The thread
 * starts when work is queued while enabled and stops after a spell of inactivity. QueueTask pushes
 * onto Task_List and starts the thread only if enabled. OnIdle prunes finished tasks and stops the
 * thread once the queue is empty and 500 ms have passed since the last activity. The activity time
 * is refreshed when a caller starts and when a task completes; completion also reports the task's
 * tracker to the owning Background.
 */
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.Threading;
using WelmeLio.Core.Architecture.Threading.Executor;
using System;
using System.Threading;

namespace WelmeLio.Core.Architecture.AsyncWorker
{
    internal class Dispatcher : ThreadQueue<ITaskDispatch, ExecutorPool<ITaskDispatch>>
    {
        #region Fields

        private readonly Background _bgOwner;
        private bool _bEnabled;
        /// <summary>
        /// Set at construction, so the idle countdown runs from creation until the first task
        /// starts or completes.
        /// </summary>
        private DateTime _dtLastActivity = DateTime.Now;

        #endregion

        #region Constructors

        internal Dispatcher(Background background, ThreadPriority threadPriority)
        {
            Thread_Priority = threadPriority;
            _bgOwner = background;
        }

        #endregion

        #region Background thread properties

        public Background Owner
        {
            get { return _bgOwner; }
        }

        public bool Enabled
        {
            get { return _bEnabled; }
            set
            {
                // Acts only on a real change. Enabling starts the thread only if tasks are already
                // waiting, while disabling stops it whether or not work remains.
                if (value != _bEnabled)
                {
                    _bEnabled = value;
                    if (_bEnabled)
                    {
                        if (TasksQueued > 0)
                            Thread_Start();
                    }
                    else
                    {
                        Thread_Stop();
                    }
                }
            }
        }

        #endregion

        #region Usage helper methods

        public bool IsTaskRunning(Type typeTask)
        {
            // Matches the exact runtime type of ExecutionObject, not base types. For TaskCallback
            // that object is the delegate, so the comparison is against the delegate's type.
            return IsTaskInProcess(test => test.ExecutionObject.GetType() == typeTask, true);
        }

        public void CancelTask(Type typeTask)
        {
            KillTask(test => test.ExecutionObject.GetType() == typeTask);
        }

        public void ClearTasks()
        {
            KillTask(test => true);
        }

        #endregion

        #region Background threading control

        internal void QueueTask(ITaskDispatch task)
        {
            // The task is queued even while disabled. It then waits until Enabled becomes true,
            // when the setter sees TasksQueued > 0 and starts the thread.
            Task_List.Push(task);
            if (_bEnabled)
                Thread_Start();
        }

        protected override int OnIdle()
        {
            const int INACTIVE_TIME_STOP = 500; // Idle time in milliseconds before shutting down thread

            // Example: last activity 200 ms ago gives 200, and the method returns 500 - 200 = 300.
            int ageInMilliseconds = (int)(DateTime.Now - _dtLastActivity).TotalMilliseconds;

            // Clear Completed tasks from the queue
            Task_List.RemoveAll(task => task.Tracker.IsCompleted());

            // If there are no more tasks remaining, consider shutting down thread
            if (TasksQueued == 0 && ageInMilliseconds > INACTIVE_TIME_STOP)
            {
                Thread_Stop();
            }

            return INACTIVE_TIME_STOP - ageInMilliseconds;
        }

        protected override void OnCallerStarting()
        {
            // Refreshed before the base call, so a running caller keeps the idle countdown from
            // expiring.
            _dtLastActivity = DateTime.Now;
            base.OnCallerStarting();
        }

        protected override void OnTaskComplete(ITaskDispatch task)
        {
            _dtLastActivity = DateTime.Now;
            // The owner is told about completion before the base class handles the finished task.
            _bgOwner.OnTaskComplete(task.Tracker);
            
            base.OnTaskComplete(task);
        }

        #endregion
    }
}
