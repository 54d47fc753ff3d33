using System;
using System.Threading;
using System.Collections.Generic;

namespace WelmeLio.Core.Architecture.Threading.Executor
{
	/// <summary>
	/// Defines an executor pool which manages a group of worker threads for executing grouped tasks.
	/// </summary>
	/// <typeparam name="TRun">The type of tasks to handle in queue.</typeparam>
	/// <seealso cref="ThreadWorker{TRun}" />
	public class ExecutorPool<TRun> : Executor<TRun> where TRun : class, ITask
	{
		#region Fields ********************************************************
		private readonly ITaskManager _manOwner;
		private int _intUsedThreads = 0;

		/// <summary>
		/// Guarded by _syncLock. It is resized only by _CheckWorkerCount, which CheckAvailable and
		/// AbandonActivity call.
		/// </summary>
		private readonly List<ThreadWorker<TRun>> _lstWorkers = new List<ThreadWorker<TRun>>();
		private ThreadPriority _tpPriority = ThreadPriority.BelowNormal;
		/// <summary>
		/// Default pool size: twice the processor count, with a minimum of 4. Example: 8 cores
		/// gives 16 threads.
		/// </summary>
		private int _intRequiredThreads = Math.Max(4, Environment.ProcessorCount * 2);

		private readonly object _syncLock = new object();
		#endregion

		#region Constructors **************************************************
		private ExecutorPool(ITaskManager manOwner)
		{
			_manOwner = manOwner;
		}
		#endregion

		#region Overridden objects and Accessors ******************************
		/// <summary>
		/// Gets or sets the thread priority associated with threads in pool.
		/// </summary>
		public override ThreadPriority ThreadPriority
		{
			get
			{
				lock (_syncLock)
				{
					return _tpPriority;
				}
			}
			set
			{
				lock (_syncLock)
				{
					if (_tpPriority != value)
					{
						_tpPriority = value;
						for (int i = 0; i < _lstWorkers.Count; i++)
						{
							_lstWorkers[i].Priority = _tpPriority;
						}
					}
				}
			}
		}

		/// <inheritdoc />
		public int RequiredThreads
		{
			get
			{
				lock (_syncLock)
				{
					return _intRequiredThreads;
				}
			}
			set
			{
				lock (_syncLock)
				{
					// Values below 1 are ignored, which keeps the divisor in PercentUsedThreads
					// from becoming zero.
					if (value >= 1)
					{
						_intRequiredThreads = value;
					}
				}
			}
		}

		/// <inheritdoc />
		public override int AvailableThreads
		{
			get
			{
				lock (_syncLock)
				{
					// Returns the configured pool size, not the number of idle threads.
					return _intRequiredThreads;
				}
			}
		}

		/// <summary>
		/// Gets the number of busy threads in the pool.
		/// </summary>
		public int UsedThreads
		{
			get
			{
				lock (_syncLock)
				{
					return _intUsedThreads;
				}
			}
		}

		/// <summary>
		/// Gets the number of threads in pool.
		/// </summary>
		public int Count
		{
			get
			{
				lock (_syncLock)
				{
					return _lstWorkers.Count;
				}
			}
		}

		/// <summary>
		/// Gets a thread from pool with a given zero-based index.
		/// </summary>
		/// <param name="intIndex"></param>
		/// <returns></returns>
		public ThreadWorker<TRun> this[int intIndex]
		{
			get
			{
				lock (_syncLock)
				{
					return _lstWorkers[intIndex];
				}
			}
		}

		internal ITaskManager Manager { get { return _manOwner; } }
		#endregion

		#region Queries *******************************************************
		/// <inheritdoc />
		public bool HasFreeThread()
		{
			lock (_syncLock)
			{
				return (_intUsedThreads < _intRequiredThreads);
			}
		}

		/// <inheritdoc />
		public decimal PercentUsedThreads()
		{
			lock (_syncLock)
			{
				// Example: 3 busy out of 16 gives 0.1875.
				return _intUsedThreads / (decimal)_intRequiredThreads;
			}
		}

		/// <inheritdoc />
		public override bool HasTask(Predicate<TRun> predTest)
		{
			lock (_syncLock)
			{
				for (int i = 0; i < _lstWorkers.Count; i++)
				{
					if (_lstWorkers[i].HasTask(predTest))
					{
						return true;
					}
				}

				return false;
			}
		}

		/// <inheritdoc />
		public override bool AbandonTask(Predicate<TRun> predTest)
		{
			lock (_syncLock)
			{
				int intResults = 0;
				for (int i = 0; i < _lstWorkers.Count; i++)
				{
					if (_lstWorkers[i].AbandonTask(predTest))
					{
						intResults++;
					}
				}

				return (intResults > 0);
			}
		}
		#endregion

		#region Executor<TRun> Members ****************************************
		internal static Executor<TRun> Create(ITaskManager manOwner)
		{
			return new ExecutorPool<TRun>(manOwner);
		}

		internal override bool CheckAvailable(int intTasksQueued)
		{
			lock (_syncLock)
			{
				// Resizes the pool to min(required threads, busy threads plus queued tasks) before
				// looking for an idle worker.
				int intWorkerCount = _CheckWorkerCount(_intRequiredThreads, _intUsedThreads + intTasksQueued);
				for (int i = 0; i < _lstWorkers.Count; i++)
				{
					if (!_lstWorkers[i].HasTask())
					{
						return true;
					}
				}

				return false;
			}
		}

		internal override bool ExecuteTask(TRun tskAssign)
		{
			lock (_syncLock)
			{
				for (int i = 0; i < _lstWorkers.Count; i++)
				{
					//	Find a non-busy thread
					if (_lstWorkers[i].AssignTask(tskAssign))
					{
						// This is an estimate until the next UpdateUsageCount recounts the busy
						// workers.
						_intUsedThreads++;
						return true;
					}
				}

				return false;
			}
		}

		internal override void AbandonActivity()
		{
			lock (_syncLock)
			{
				// A target of 0 removes idle workers. Busy ones are kept, so the loop repeats
				// until every worker has finished or stopped.
				while (_CheckWorkerCount(0, 0) > 0)
				{
					int i;
					for (i = 0; i < _lstWorkers.Count; i++)
					{
						_lstWorkers[i].AbandonTask();
					}

					//	Trying to exit the lock and wait for threads to out the way.
					//	Giving up priority to threads (after giving them an chance to recognise to 'gracefully fail')
					try
					{
						// The lock is released during the sleep so that workers can call
						// Worker_SignalTaskComplete, which needs it. The sleep grows with the
						// worker count: 3 workers sleep 55 ms.
						Monitor.Exit(_syncLock);
						System.Threading.Thread.Sleep(25 + (i * 10));
					}
					finally
					{
						Monitor.Enter(_syncLock);
					}
				}
			}
		}
		#endregion

		#region Signals *******************************************************
		internal void Worker_SignalTaskStarting(ITask task)
		{
			_manOwner.TaskStarting(task);
		}

		internal void Worker_ReportError(Exception expError)
		{
			_manOwner.ReportError(expError);
		}

		internal void Worker_SignalTaskComplete(ITask task)
		{
			lock (_syncLock)
			{
				// Recounts the busy workers rather than decrementing, so the count fixes itself
				// after any missed update.
				UpdateUsageCount();
			}

			// An exception thrown by the owner's completion handler is reported, so it cannot stop
			// the worker's loop.
			try
			{
				_manOwner.TaskComplete(task);
			}
			catch (Exception ex)
			{
				_manOwner.ReportError(ex);
			}

			//	Service remains of any queued tasks (if possible)
			_manOwner.WakeManager();
		}
		#endregion

		private int _CheckWorkerCount(int intThreadCount, int intTaskCount)
		{
			int intRequiredThreads = intThreadCount;
			// A task count of -1 means size the pool to intThreadCount alone.
			if (intTaskCount != -1)
			{
				intRequiredThreads = Math.Min(intThreadCount, intTaskCount);
			}

			if (_lstWorkers.Count != intRequiredThreads)
			{
				//	Idle workers used within this period are kept
				TimeSpan tsDelay = TimeSpan.FromSeconds(15);

				//	Size up
				while (_lstWorkers.Count < intRequiredThreads)
				{
					ThreadWorker<TRun> thrd = new ThreadWorker<TRun>(this);
					thrd.Priority = _tpPriority;
					_lstWorkers.Add(thrd);
				}

				//	Size down
				int intPos = 0;
				while (_lstWorkers.Count > intRequiredThreads && intPos < _lstWorkers.Count)
				{
					var thrd = _lstWorkers[intPos];
					var blnKeep = thrd.HasTask();
					// With at least as many tasks as threads, idle workers are dropped at once.
					// Otherwise a worker idle for less than 15 s is kept.
					if (!blnKeep && intTaskCount < intThreadCount)
					{
						//	When fewer tasks than threads, keep recently active idle workers.
						blnKeep = (thrd.LastAction.Age < tsDelay);
					}

					if (blnKeep)
					{
						intPos++;
					}
					else
					{
						_lstWorkers.RemoveAt(intPos);
						// Removed workers are disposed, which stops their threads.
						thrd.Dispose();
						thrd = null;
					}
				}
			}

			return _lstWorkers.Count;
		}

		private void UpdateUsageCount()
		{
			int i = 0;
			_intUsedThreads = 0;
			while (i < _lstWorkers.Count)
			{
				//	Count the busy/used threads
				if (_lstWorkers[i].HasTask())
				{
					_intUsedThreads++;
				}

				i++;
			}
		}
	}
}
