/*
 * Wraps work in a Monitor so callers can watch and abandon it. TaskMonitored runs as an ITask by
 * starting the monitor, calling the subclass's ExecuteTask, then completing the monitor with null
 * or the thrown exception. The internal subclasses capture a delegate and its arguments, or an
 * IBackgroundTask, at construction and forward to them when run.
 */
using System;
using System.Threading;

namespace WelmeLio.Core.Architecture.Threading.Background
{
	public abstract class TaskMonitored
		: ITask
	{
		#region Attributes

		private readonly Monitor				_monitorProgress;

		#endregion
		#region Construction

		/// <summary>
		/// The monitor is given the task itself here, and the wrapped delegate or background object
		/// in the other constructor.
		/// </summary>
		protected TaskMonitored()
					=> _monitorProgress = new Monitor(this);

		protected TaskMonitored(object objExecutor)
					=> _monitorProgress = new Monitor(objExecutor);

		#endregion

		#region Public Properties

		public IMonitored Monitor
							=> _monitorProgress;

		protected abstract void ExecuteTask(IMonitor monitor);

		#endregion
		#region ITask

		bool ITask.IsExecuting()
							=> _monitorProgress.IsExecuting();

		void ITask.Execute(ITaskManager tmManager, ITaskExecutor teExecutor)
		{
			try
			{
				_monitorProgress.Start();

				ExecuteTask(_monitorProgress);

				_monitorProgress.Complete(null);
			}
			catch (Exception e)
			{
				// The monitor records the failure before it is rethrown, so watchers see
				// completion and the task manager still sees the exception.
				_monitorProgress.Complete(e);

				throw;
			}
		}

		/// <summary>
		/// Abandon is only forwarded to the monitor; nothing here interrupts a running ExecuteTask.
		/// </summary>
		void ITask.Abandon()
							=> _monitorProgress.Abandon();
		#endregion
	}

	internal class TaskMonitoredCallback
		: TaskMonitored
	{
		private readonly BackgroundTaskDelegate _taskDelegate;

		internal TaskMonitoredCallback(BackgroundTaskDelegate taskDelegate)
												: base(taskDelegate)
											=> _taskDelegate = taskDelegate;

		protected override void ExecuteTask(IMonitor monitor)
											=> _taskDelegate.Invoke(monitor);
	}

	internal class TaskMonitoredCallbackIO<TInput, TOutput>
		: TaskMonitored
	{
		private readonly BackgroundTaskDelegate<TInput, TOutput>	_taskDelegate;
		private readonly TInput										_input;
		/// <summary>
		/// Input and output are fixed at construction, and the same objects are passed on every
		/// run.
		/// </summary>
		private readonly TOutput									_output;


		internal TaskMonitoredCallbackIO(BackgroundTaskDelegate<TInput, TOutput>	taskDelegate
										, TInput									input
										, TOutput									output)
												: base(taskDelegate)
		{
			_taskDelegate = taskDelegate;
			_input = input;
			_output = output;
		}

		protected override void ExecuteTask(IMonitor monitor)
											=> _taskDelegate.Invoke(monitor, _input, _output);
	}

	internal class TaskMonitoredCallbackParam<TParameter>
		: TaskMonitored
	{
		private readonly BackgroundTaskDelegate<TParameter>	_taskDelegate;
		private readonly TParameter							_parameter;

		internal TaskMonitoredCallbackParam(BackgroundTaskDelegate<TParameter> taskDelegate
											, TParameter parameter)
												: base(taskDelegate)
		{
			_taskDelegate = taskDelegate;
			_parameter = parameter;
		}

		protected override void ExecuteTask(IMonitor monitor)
											=> _taskDelegate.Invoke(monitor, _parameter);
	}

	internal class TaskMonitoredEmbedded
		: TaskMonitored
	{
		private readonly IBackgroundTask _background;

		internal TaskMonitoredEmbedded(IBackgroundTask background)
														: base(background)
													=> _background = background;

		protected override void ExecuteTask(IMonitor monitor)
											=> _background.ExecuteTask(monitor);
	}
}
