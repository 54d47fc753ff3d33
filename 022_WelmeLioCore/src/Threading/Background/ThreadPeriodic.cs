/*
 * A scheduler thread that runs monitored callbacks repeatedly at fixed intervals. The constructor
 * sets the thread priority to AboveNormal and starts the thread straight away. Each AddCallback
 * wraps the delegate, with an optional bound parameter, in a monitored task. It adds that task to
 * the schedule under a SchedulePulse of the given interval and returns the task's monitor as the
 * caller's handle.
 */
using System.Threading;
using System;
using WelmeLio.Core.Threading.Model;
using WelmeLio.Core.Threading.Background;
using WelmeLio.Core.Threading.Executor;

namespace WelmeLio.Core.Threading.Background
{
    public class ThreadPeriodic<TExe> : ThreadSchedule< TaskMonitored, TExe >
		where TExe : Executor< TaskMonitored >
	{		
		#region Constructors
        public ThreadPeriodic()
            : base()
        {
			this.Thread_Priority			= ThreadPriority.AboveNormal;
			// The thread runs from construction onward, so callbacks added later join a live
			// schedule.
			this.Thread_Start();
		}

        #endregion

        #region Public Methods
        public IMonitored AddCallback(TimeSpan tsRepeatInterval, BackgroundTaskDelegate backgroundTaskDelegate)
        {
            TaskMonitoredCallback tmcCallback = new TaskMonitoredCallback(backgroundTaskDelegate);

            base.Task_List.Add(new SchedulePulse(tsRepeatInterval), tmcCallback);

            // Callers watch progress and errors of the repeated callback through this handle.
            return tmcCallback.Monitor;
        }

        public IMonitored AddCallback<TParameter>(TimeSpan tsRepeatInterval, BackgroundTaskDelegate<TParameter> backgroundTaskDelegate, TParameter tParameter)
        {
            TaskMonitoredCallbackParam<TParameter> tmcCallback = new TaskMonitoredCallbackParam<TParameter>(backgroundTaskDelegate, tParameter);

            base.Task_List.Add(new SchedulePulse(tsRepeatInterval), tmcCallback);

            return tmcCallback.Monitor;
		}
        #endregion

        #region Protected/Private Methods

        /// <summary>
        /// Both hooks only call the base class.
        /// </summary>
        protected override void OnTaskStarting(TaskMonitored task)
        {
            base.OnTaskStarting(task);
        }

        protected override void OnTaskComplete(TaskMonitored task)
        {
            base.OnTaskComplete(task);
        }

        #endregion

    }
}
