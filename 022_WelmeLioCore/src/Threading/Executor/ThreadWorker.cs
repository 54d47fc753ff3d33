/*
 * Runs tasks for an ExecutorPool on a dedicated thread, one task at a time. The pool places a task
 * in the single slot m_tskCurrent through AssignTask, which succeeds only while the slot is empty
 * and then wakes the thread. The run loop copies the slot under SyncObject, tells the pool the
 * task is starting, calls Execute with the pool's Manager and this worker, and counts the outcome.
 * It then clears the slot and signals completion before waiting for more work. Every read or write
 * of the slot takes SyncObject, and errors thrown by a task's Execute or Abandon go to the pool's
 * Worker_ReportError.
 */
namespace WelmeLio.Core.Threading.Executor
	{
	using System;
	using System.Threading;

	public class ThreadWorker<TRun> : ThreadBase, ITaskExecutor
		where TRun : class, ITask
		{
		//	Members
		//
		private ExecutorPool<TRun>	m_epOwner;
		private Int32		m_intWorkerID;
		/// <summary>
		/// Both counters are written only by the run loop; volatile lets other threads read the
		/// latest value without taking the lock.
		/// </summary>
		private volatile Int32 m_intTasksExecuted = 0;
		private volatile Int32 m_intTasksErrored = 0;

		/// <summary>
		/// Static in a generic class, so each closed ThreadWorker&lt;TRun&gt; type keeps its own
		/// counter, starting at 0.
		/// </summary>
		private static Int32 s_intLastID;

		private TRun m_tskCurrent = null;
		

		internal ThreadWorker(ExecutorPool<TRun> epOwner)
			{
			// Owner and ID are set before Thread_Start because the run loop and GetThreadName read
			// them.
			m_epOwner = epOwner;
			m_intWorkerID = GetNextWorkerID();

			Thread_Start();
			}

		protected override void DisposeObject(bool bDisposing)
			{
			if (!Disposed)
				{
				//	Cannot dispose of as Dispose may be called lot after object is removed from service.
				//	At least, C# is tryng to dispose the object even tho it is referenced.
				}

			base.DisposeObject(bDisposing);
			}

		~ThreadWorker()
			{
			Boolean bLocked = false;
			try
				{
				Monitor.Enter(this.SyncObject, ref bLocked);
				this.DisposeObject(false);
				}
			finally
				{
				if (bLocked)
					{
					Monitor.Exit(this.SyncObject);
					}
				}
			}

		/// <summary>
		/// Returns a snapshot taken under the lock; the slot can change as soon as the lock is
		/// released.
		/// </summary>
		public TRun CurrentTask
			{
			get
				{
				Boolean bLocked = false;
				try
				{
				Monitor.Enter(this.SyncObject, ref bLocked);
				return m_tskCurrent;				
				}
				finally
					{
					if (bLocked)
						{ Monitor.Exit(this.SyncObject); }
					}
				}
			}

		public Int32 WorkerID
			{
			get 
				{
				_CheckDisposed();
				return m_intWorkerID; 
				}
			}

		public Int32 TasksExecuted
			{
			get { return m_intTasksExecuted; }
			}

		public Int32 TasksErrored
			{
			get { return m_intTasksErrored; }
			}

		public ThreadPriority Priority
			{
			get { return base.Thread_Priority; }
			set { base.Thread_Priority = value; }
			}

		Boolean ITaskExecutor.IsRunning()
			{
			return base.Thread_Running;
			}

		/// <summary>
		/// Returns false without replacing anything while a task is still in the slot, so the
		/// caller must offer the task elsewhere or retry later.
		/// </summary>
		internal Boolean AssignTask(TRun tskNew)
			{
			Boolean bLocked = false;
			try
				{
				Monitor.Enter(this.SyncObject, ref bLocked);
				if (m_tskCurrent == null)
					{
					m_tskCurrent = tskNew;
					Thread_Wake();
					return true;
					}
				return false;
				}
			finally
				{
				if (bLocked)
					{ Monitor.Exit(this.SyncObject); }
				}
			}

		internal Boolean HasTask(Predicate<TRun> predTest)
			{
			Boolean bLocked = false;
			try
				{
				Monitor.Enter(this.SyncObject, ref bLocked);
				if(m_tskCurrent != null)
					{ return predTest(m_tskCurrent); }
				return false;
				}
			finally
				{
				if (bLocked)
					{ Monitor.Exit(this.SyncObject); }
				}
			}

		/// <summary>
		/// Calls the task's Abandon but leaves it in the slot; the run loop clears it once Execute
		/// returns. Returns true whenever a matching task was found, even if Abandon threw and the
		/// error was reported.
		/// </summary>
		public Boolean AbandonTask(Predicate<TRun> predTest)
			{
			Boolean bLocked = false;
			try
				{
				Monitor.Enter(this.SyncObject, ref bLocked);
				if ((m_tskCurrent != null) && predTest(m_tskCurrent))
					{
					try { m_tskCurrent.Abandon(); }
					catch (Exception expErr)
						{ m_epOwner.Worker_ReportError(expErr); }
					return true;
					}
				return false;
				}
			finally
				{
				if (bLocked)
					{ Monitor.Exit(this.SyncObject); }
				}
			}

		internal Boolean HasTask()
			{
			Boolean bLocked = false;
			try
				{
				Monitor.Enter(this.SyncObject, ref bLocked);
				return (m_tskCurrent != null);
				}
			finally
				{
				if (bLocked)
					{ Monitor.Exit(this.SyncObject); }
				}
			}

		internal void AbandonTask()
			{
			Boolean bLocked = false;
			try
				{
				Monitor.Enter(this.SyncObject, ref bLocked);
				if (m_tskCurrent != null)
					{
					try { m_tskCurrent.Abandon(); }
					catch (Exception expErr)
						{ m_epOwner.Worker_ReportError(expErr); }
					}
				}
			finally
				{
				if (bLocked) { Monitor.Exit(this.SyncObject); }
				}
			}

		protected sealed override void OnRun()
			{
			Int32 intDelay;
			ITask tskCopy;

			while (this.Thread_Required)
				{
				//	Get a copy of the task reference
				//
				tskCopy = null;
				intDelay = 5 * 1000;
				Boolean bLocked = false;
				try
					{
					Monitor.Enter(this.SyncObject, ref bLocked);
					// Execute runs on this copy outside the lock, so HasTask, AbandonTask and
					// CurrentTask can still acquire SyncObject during a long task.
					tskCopy = m_tskCurrent as ITask;					
					}
				finally
					{
					if (bLocked)
						{ Monitor.Exit(this.SyncObject); }
					}
				//	Run the task if there is one
				//
				if (tskCopy != null)
					{
					this.LastAction_Stamp();
					m_epOwner.Worker_SignalTaskStarting(tskCopy);
					try
						{
						//	This is the entry point for the tasks
						//
						tskCopy.Execute(m_epOwner.Manager, this);
						this.m_intTasksExecuted++;
						}
					catch (Exception expErr)
						{
						m_epOwner.Worker_ReportError(expErr);
						this.m_intTasksErrored++;
						}

					//	Remove task reference and free up the worker
					//
					bLocked = false;
					try
						{
						Monitor.Enter(this.SyncObject, ref bLocked);
						// Cleared before Worker_SignalTaskComplete so that, when the pool is
						// signalled, AssignTask on this worker already succeeds.
						m_tskCurrent = null;
						}
					finally
						{
						if (bLocked)
							{ Monitor.Exit(this.SyncObject); }
						}
					m_epOwner.Worker_SignalTaskComplete(tskCopy);
					
					}

				//	If we have in dead for termination, quit now (don't wait for a new task)
				//
				if (!this.Thread_Required)
					{ return; }

				//	When did the last thing on the queue
				//
				if (intDelay > 0)
					{ Thread_Wait(intDelay); }
				}
			}

		protected override void OnThreadStopped(bool bIntended)
			{
			Boolean bLocked = false;
			try
				{
				Monitor.Enter(this.SyncObject, ref bLocked);
				this.m_tskCurrent = null;
				}
			finally
				{
				if (bLocked)
					{ Monitor.Exit(this.SyncObject); }
				}

			base.OnThreadStopped(bIntended);
			}

		protected override string GetThreadName()
			{
			return "Wkr{" + this.m_intWorkerID.ToString() + "}";
			}

		//	Static Members
		//
		private static Int32 GetNextWorkerID()
			{
			Int32 intID = s_intLastID;
			s_intLastID++;
			return intID;
			}

		}
	}
