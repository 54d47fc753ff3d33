using System;
using System.Threading;

namespace WelmeLio.Core.Architecture.Threading.Executor
{
	/// <summary>
	/// Defines a thread worker, which consists executing tasks in a seperate thread.
	/// </summary>
	/// <typeparam name="TRun">The type of tasks to handle in queue.</typeparam>
	public class ThreadWorker<TRun> : ThreadBase, ITaskExecutor where TRun : class, ITask
	{
		private readonly ExecutorPool<TRun> _epOwner;
		private readonly int _intWorkerID;
		private TRun _tskCurrent;
		/// <summary>
		/// Volatile so other threads read fresh counts. The increments happen only on this worker's
		/// own thread.
		/// </summary>
		private volatile int _intTasksExecuted = 0;
		private volatile int _intTasksErrored = 0;
		private static int s_intLastID;

		internal ThreadWorker(ExecutorPool<TRun> epOwner)
		{
			_epOwner = epOwner;

			_intWorkerID = GetNextWorkerID();
			// The thread starts in the constructor, so every field it uses must be set before this
			// call.
			Thread_Start();
		}

		protected override void DisposeObject(bool bDisposing)
		{
			if (!Disposed)
			{
			}

			//	Disposed managed isnt set for objects descended from ThreadBase
			base.DisposeObject(bDisposing);
		}

		// --------------------------------------------------------------------------------
		/// <summary>
		/// Gets a copy of the current executing task.
		/// </summary>
		public TRun CurrentTask
		{
			get
			{
				lock(SyncObject)
				{
					return _tskCurrent;
				}
			}
		}

		/// <summary>
		/// Gets the unique id of this worker.
		/// </summary>
		public int WorkerID
		{
			get
			{
				_CheckDisposed();

				return _intWorkerID;
			}
		}

		/// <summary>
		/// Gets the number of tasks this worker has completed.
		/// </summary>
		public int TasksExecuted
		{
			get
			{
				return _intTasksExecuted;
			}
		}

		/// <summary>
		/// Gets the number of tasks this worker has suffered an error.
		/// </summary>
		public int TasksErrored
		{
			get
			{
				return _intTasksErrored;
			}
		}

		// --------------------------------------------------------------------------------
		/// <summary>
		/// Gets or sets the thread priority associated with manager/worker thread.
		/// </summary>
		public ThreadPriority Priority
		{
			get
			{
				return Thread_Priority;
			}
			set
			{
				Thread_Priority = value;
			}
		}
		
		bool ITaskExecutor.IsRunning()
		{
			return Thread_Running;
		}

		// --------------------------------------------------------------------------------
		internal bool AssignTask(TRun tskNew)
		{
			lock (SyncObject)
			{
				//	Could be zero'd if completed task at same moment
				if (_tskCurrent == null)
				{
					_tskCurrent = tskNew;

					//	Doesnt act as Producer/Consumer, but does 'wake it up' to notice new task (if sleeping)
					Thread_Wake();
					return true;
				}
			}

			return false;
		}

		// --------------------------------------------------------------------------------
		internal bool HasTask(Predicate<TRun> predTest)
		{
			lock (SyncObject)
			{
				if (_tskCurrent != null)
				{
					return predTest(_tskCurrent);
				}
			}

			return false;
		}

		public bool AbandonTask(Predicate<TRun> predTest)
		{
			lock (SyncObject)
			{
				if (_tskCurrent != null
				    && predTest(_tskCurrent))
				{
					try
					{
						_tskCurrent.Abandon();
					}
					catch (Exception ex)
					{
						_epOwner.Worker_ReportError(ex);
					}
					return true;
				}
			}

			return false;
		}

		internal bool HasTask()
		{
			lock (SyncObject)
			{
				return (_tskCurrent != null);
			}
		}

		internal void AbandonTask()
		{
			lock (SyncObject)
			{
				if (_tskCurrent != null)
				{
					try
					{
						_tskCurrent.Abandon();
					}
					catch (Exception ex)
					{
						_epOwner.Worker_ReportError(ex);
					}
				}
			}
		}

		// --------------------------------------------------------------------------------
		protected sealed override void OnRun()
		{
			while (Thread_Required)
			{
				ITask tsk = null;

				const int c_intWaitUntilNextCheck = 5 * 1000;

				// The task is read under the lock but executed outside it, so HasTask and
				// AbandonTask stay responsive during the run.
				lock (SyncObject)
				{
					tsk = _tskCurrent;
				}

				if (tsk != null)
				{
					// Stamps the last activity time, which the pool uses to keep recently used
					// idle workers.
					LastAction_Stamp();

					_epOwner.Worker_SignalTaskStarting(tsk);
					try
					{
						tsk.Execute(_epOwner.Manager, this);
						_intTasksExecuted++;
					}
					catch(Exception ex)
					{
						_epOwner.Worker_ReportError(ex);
						_intTasksErrored++;
					}

					lock (SyncObject)
					{
						// The slot is cleared before the completion signal, so the pool's recount
						// sees this worker as free.
						_tskCurrent = default(TRun);
					}

					_epOwner.Worker_SignalTaskComplete(tsk);
				}

				if (!Thread_Required)
				{
					break;
				}

				if (c_intWaitUntilNextCheck > 0)
				{
					//	Breath awhile
					Thread_Wait(c_intWaitUntilNextCheck);
				}
			}
		}

		protected override void OnThreadStopped(bool bIntended)
		{
			lock (SyncObject)
			{
				// A stopped thread gives up its task so the pool no longer counts it as busy.
				_tskCurrent = default(TRun);
			}

			base.OnThreadStopped(bIntended);
		}

		protected override string GetThreadName()
		{
			return string.Format("Wkr {0}", _intWorkerID);
		}

		private static int GetNextWorkerID()
		{
			// The read and the increment are not atomic, so workers created at the same moment on
			// different threads could share an ID.
			int i = s_intLastID;
			s_intLastID++;
			return i;
		}
	}
}
