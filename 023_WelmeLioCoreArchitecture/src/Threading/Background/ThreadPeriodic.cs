/*
 * Registers callbacks, each with a SchedulePulse built from its repeat interval, on a scheduling
 * thread that the constructor already starts, so tasks join a running schedule. Each AddCallback
 * wraps the delegate in a monitored task and returns that task's monitor.
 */
using System;
using System.Threading;

using WelmeLio.Core.Architecture.Threading.Executor;
using WelmeLio.Core.Architecture.Threading.Model;

namespace WelmeLio.Core.Architecture.Threading.Background
{
	public class ThreadPeriodic<TExe>
		: ThreadSchedule<TaskMonitored, TExe>
		where TExe : Executor<TaskMonitored>
	{
		#region Construction

		public ThreadPeriodic()
		{
			Thread_Priority = ThreadPriority.AboveNormal;

			Thread_Start();
		}

		#endregion

		#region Public Functions

		public IMonitored AddCallback(TimeSpan tsRepeatInterval
										, BackgroundTaskDelegate backgroundTaskDelegate)
		{
			TaskMonitoredCallback	tmc = new TaskMonitoredCallback(backgroundTaskDelegate);

			Task_List.Add(new SchedulePulse(tsRepeatInterval), tmc);

			return tmc.Monitor;
		}

		public IMonitored AddCallback<TParameter>(TimeSpan tsRepeatInterval
													, BackgroundTaskDelegate<TParameter> backgroundTaskDelegate
													, TParameter tParameter)
		{
			TaskMonitoredCallbackParam<TParameter>	tmc = new TaskMonitoredCallbackParam<TParameter>(backgroundTaskDelegate, tParameter);

			Task_List.Add(new SchedulePulse(tsRepeatInterval), tmc);

			return tmc.Monitor;
		}

		#endregion

		#region Protected Function

		/// <summary>
		/// These overrides only forward to the base class.
		/// </summary>
		protected override void OnTaskStarting(TaskMonitored task)
											=> base.OnTaskStarting(task);

		protected override void OnTaskComplete(TaskMonitored task)
											=> base.OnTaskComplete(task);

		#endregion
	}
}
