using WelmeLio.Core.Architecture.Threading.Executor;
using WelmeLio.Core.Architecture.Threading.Model;
using System;


namespace WelmeLio.Core.Architecture.Threading
{
	/// <summary>
	/// A ThreadObject that schedules and runs tasks. Tasks will be run when, and if a thread from the thread pool is available.
	/// Tasks will be spawned an run based on a schedule. 
	/// </summary>
	public class ThreadSchedule<TRun, TExe> : ThreadBase, ITaskManager, ITaskExecutor
		where TRun : class, ITask
		where TExe : Executor.Executor<TRun>
	{
		private readonly AgendaItemCollection<TRun> _sicTasks;

		private readonly TExe _etExecutor;

		public ThreadSchedule()
		{
			_sicTasks = new AgendaItemCollection<TRun>(this);

			// ExecutorPool or a type derived from it gets the pool executor; any other TExe gets
			// the single-thread executor. The cast through object is needed because TExe cannot be
			// converted directly from the concrete factory result.
			if (typeof(ExecutorPool<TRun>).IsAssignableFrom(typeof(TExe)))
			{
				_etExecutor = (TExe)(object)ExecutorPool<TRun>.Create(this);
			}
			else
			{
				_etExecutor = (TExe)(object)ExecutorThread<TRun>.Create(this);
			}
		}

		protected override void DisposeObject(bool bDisposing)
		{
			if (!Disposed)
			{
			}

			base.DisposeObject(bDisposing);
		}

		public TExe Executor => _etExecutor;

		public virtual string Name => GetThreadName();

		public ThreadState.Status Status => Thread_Status;

		public bool Stable => Thread_Stable;

		public void Start() => Thread_Start();

		public bool IsRunning() => Thread_Running;

		public void Stop()
		{
			Thread_Stop();
		}

		/// <summary>
		/// Executes the thread object. After all initialization and start up is complete, this method is called to run the thread.
		/// Once the this method completes the thread is considered stopped.
		/// </summary>
		protected sealed override void OnRun()
		{
			while (Thread_Required)
			{
				LastAction_Stamp();

				// The loop wakes at least every 5 seconds even when nothing is due, and it wakes
				// sooner when a task is due earlier.
				int intWait = 5000;
				if (_etExecutor.AvailableThreads > 0)
				{
					// This only runs when a thread is free. It passes the number of tasks that are
					// executing or due within 100 ms.
					_etExecutor.CheckAvailable(_sicTasks.CountIminentTasks(100));
				}

				for (int x = 0; x < _sicTasks.Count; x++)
				{
					int intTime;
					bool bRun;

					AgendaItem<TRun> asiStandard = _sicTasks[x];
					bRun = false;
					if (asiStandard.Adjenda.IsRunable())
					{
						// A task that is still running past its MaxRunTime gets bRun false, and
						// the else branch further down abandons it.
						if (asiStandard.Task.IsExecuting())
						{
							//Check for actionas that have been running for more than the allocated time
							intTime = asiStandard.TimeUntilEnd();
							if (intTime > 0)
							{
								bRun = true;
							}
							else
							{
								bRun = false;
							}
						}
						else
						{
							// The next run is measured from the last start, so a task started late
							// does not fire again straight away.
							intTime = asiStandard.Adjenda.TimeUntilNextRun(asiStandard.LastStart);
							if (intTime <= 0)
							{
								bRun = true;
							}
						}
					}
					else
					{
						bRun = false;
						// For a disabled schedule, intTime still feeds the wait calculation, but
						// the task is never started. If it is executing, it is abandoned.
						intTime = asiStandard.Adjenda.TimeUntilNextRun(DateTime.Now);
					}

					if (bRun)
					{
						//Run if time to run
						if (asiStandard.Task.IsExecuting() == false)
						{
							DateTime dtNow = DateTime.Now;

							bool bExecute = _etExecutor.ExecuteTask(asiStandard.Task);
							if (bExecute)
							{
								asiStandard.StampLastStart(dtNow);
							}
							else
							{
								//No threads available, wait a bit longer before next run
								intTime = 1000;
							}
						}
					}
					else if (asiStandard.Task.IsExecuting())
					{
						asiStandard.Task.Abandon();
					}

					// The wait is the smallest time until any task is due or overruns. It is
					// negative when a task is already late.
					intWait = Math.Min(intWait, intTime);
				}

				if (Thread_Required == false)
				{
					break;
				}

				// The wait is clamped to at least 10 ms so that a negative or zero time does not
				// cause a busy spin.
				intWait = Math.Max(intWait, 10);
				if (intWait > 0)
				{
					Thread_Wait(intWait);
				}
			}
		}

		protected virtual void OnTaskStarting(TRun task)
		{ }

		protected virtual void OnTaskComplete(TRun task)
		{ }

		protected override void OnThreadStopped(bool bIntended)
		{
			_sicTasks.Clear();
			base.OnThreadStopped(bIntended);
		}

		protected override void OnCallerStopping()
		{
			// Running tasks are abandoned before the base class stops, so that workers are not
			// left running against a stopped manager.
			_etExecutor.AbandonActivity();
			base.OnCallerStopping();
		}

		protected override string GetThreadName()
		{
			return GetType().Name + "-Man";
		}

		#region ITaskManager Members
		protected AgendaItemCollection<TRun> Task_List => _sicTasks;

		void ITaskManager.WakeManager()
		{
			Thread_Wake();
		}

		void ITaskManager.TaskStarting(ITask task)
		{
			OnTaskStarting((TRun)task);
		}

		void ITaskManager.ReportError(Exception expError)
		{
			OnThreadError(expError);
		}

		void ITaskManager.TaskComplete(ITask task)
		{
			OnTaskComplete((TRun)task);
		}
		#endregion

	}
}
