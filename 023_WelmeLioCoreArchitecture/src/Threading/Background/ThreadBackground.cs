/*
 * Runs monitored tasks on a background thread that runs only while tasks wait and the queue is
 * enabled. Each Start method wraps its argument in a TaskMonitored, pushes it onto Task_List,
 * calls CoordinateRunningState and returns the task's monitor. OnIdle stops the thread once the
 * list is empty.
 */
using System.Threading;

using WelmeLio.Core.Architecture.Threading.Executor;

namespace WelmeLio.Core.Architecture.Threading.Background
{
	public class ThreadBackground<TExe>
		: ThreadQueue<TaskMonitored, TExe>
		where TExe : Executor<TaskMonitored>
	{
		#region Attributes

		private bool _bEnabled;

		#endregion
		#region Construction

		public ThreadBackground()
					: this(true)
		{ }

		public ThreadBackground(bool bRunThread)
		{
			Thread_Priority = ThreadPriority.AboveNormal;

			// With false, tasks queue up but no thread starts until Enabled is set to true.
			_bEnabled = bRunThread;
		}

		#endregion

		#region Public Properties

		public bool Enabled
		{
			get
			{
				lock (SyncObject )
					return _bEnabled;
			}
			set
			{
				bool	bSetState = false;

				lock (SyncObject)
				{
					if (_bEnabled != value)
					{
						_bEnabled = value;
						bSetState = true;
					}
				}

				// Only a real change of state starts or stops the thread, and that happens after
				// the lock is released.
				if (bSetState)
					CoordinateRunningState();
			}
		}

		#endregion

		#region Start

		public IMonitored StartEmbedded(IBackgroundTask background)
		{
			TaskMonitoredEmbedded	tme = new TaskMonitoredEmbedded(background);

			Task_List.Push(tme);

			CoordinateRunningState();

			return tme.Monitor;
		}

		public IMonitored StartCallback(BackgroundTaskDelegate backgroundTaskDelegate)
		{
			TaskMonitoredCallback	tmc = new TaskMonitoredCallback(backgroundTaskDelegate);

			Task_List.Push(tmc);

			CoordinateRunningState();

			return tmc.Monitor;
		}

		public IMonitored StartCallback<TParameter>(BackgroundTaskDelegate<TParameter> backgroundTaskDelegate
																		, TParameter tParameter)
		{
			TaskMonitoredCallbackParam<TParameter> tmcp = new TaskMonitoredCallbackParam<TParameter>(backgroundTaskDelegate, tParameter);

			Task_List.Push(tmcp);

			CoordinateRunningState();

			return tmcp.Monitor;
		}

		public IMonitored StartCallback<TInput, TOutput>(BackgroundTaskDelegate<TInput, TOutput>	backgroundTaskDelegate
														, TInput tInput
														, TOutput tOutput)
		{
			TaskMonitoredCallbackIO<TInput, TOutput> tmcio = new TaskMonitoredCallbackIO<TInput, TOutput>(backgroundTaskDelegate, tInput, tOutput);

			Task_List.Push(tmcio);

			CoordinateRunningState();

			return tmcio.Monitor;
		}

		#endregion
		#region Thread Policy

		/// <summary>
		/// Stopping on an empty list pairs with CoordinateRunningState, which starts the thread
		/// again on the next Start call.
		/// </summary>
		protected override int OnIdle()
		{
			if (Task_List.Count == 0)
				Thread_Stop();

			return base.OnIdle();
		}
		
		private void CoordinateRunningState()
		{
			//	If there are tasks waiting and the service is enable
			//	start the thread running.
			if (Enabled && Task_List.Count > 0)
				Thread_Start();
			else
				//	All tasks done or the services has been administratively 
				//	disabled, stop the thread.
				Thread_Stop();
		}

		#endregion
	}
}
