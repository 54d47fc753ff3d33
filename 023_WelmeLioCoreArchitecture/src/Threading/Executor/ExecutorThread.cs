using System;
using System.Threading;

namespace WelmeLio.Core.Architecture.Threading.Executor
{
	/// <summary>
	/// Defines an executor thread, which will execute a given task in current worker thread.
	/// </summary>
	/// <typeparam name="TRun">The type of tasks to handle in queue.</typeparam>
	public class ExecutorThread<TRun> : Executor<TRun> where TRun : class, ITask
	{
		#region Fields ********************************************************
		private readonly ITaskManager _teOwner;
		private TRun _trCurrentTask;
		private readonly object _syncLock = new object();
		#endregion

		#region Constructors **************************************************
		private ExecutorThread(ITaskManager teOwner)
		{
			_teOwner = teOwner;
		}
		#endregion

		#region Overridden objects and Accessors ******************************
		/// <summary>
		/// Gets or sets the thread priority associated with manager/worker thread.
		/// </summary>
		public override ThreadPriority ThreadPriority
		{
			get
			{
				// Assumes the owner is a ThreadBase; the cast throws otherwise. Priority is that
				// of the owner's own thread.
				return ((ThreadBase)_teOwner).Thread_Priority;
			}
			set
			{
				((ThreadBase)_teOwner).Thread_Priority = value;
			}
		}

		/// <summary>
		/// Gets a copy of the current executing task.
		/// </summary>
		public TRun CurrentTask
		{
			get
			{
				lock(_syncLock)
				{
					return _trCurrentTask;
				}
			}
		}

		/// <inheritdoc />
		public override int AvailableThreads
		{
			get
			{
				// No pooled threads; tasks run synchronously on the caller.
				return 0;
			}
		}
		#endregion

		#region Queries *******************************************************
		/// <inheritdoc />
		public override bool HasTask(Predicate<TRun> predTest)
		{
			lock (_syncLock)
			{
				if (_trCurrentTask != null)
				{
					return predTest(_trCurrentTask);
				}
			}

			return false;
		}

		/// <inheritdoc />
		public override bool AbandonTask(Predicate<TRun> predTest)
		{
			lock (_syncLock)
			{
				if (_trCurrentTask != null
				    && predTest(_trCurrentTask))
				{
					try
					{
						// Abandon runs under the lock. A task that throws here still counts as
						// found, and true is returned.
						_trCurrentTask.Abandon();
					}
					catch (Exception ex)
					{
						_teOwner.ReportError(ex);
					}
					return true;
				}
			}

			return false;
		}
		#endregion

		#region Executor<TRun> Members ****************************************
		internal static Executor<TRun> Create(ITaskManager teOwner)
		{
			return new ExecutorThread<TRun>(teOwner);
		}

		internal override bool CheckAvailable(int intTasksQueued)
		{
			return true;
		}

		internal override bool ExecuteTask(TRun trNewTask)
		{
			ITask task;
			lock (_syncLock)
			{
				_trCurrentTask = trNewTask;
				task = _trCurrentTask;
			}

			_teOwner.TaskStarting(task);

			try
			{
				// Runs on the calling thread and blocks until the task returns. Exceptions are
				// reported, not rethrown.
				task.Execute(_teOwner, (ITaskExecutor)_teOwner);
			}
			catch (Exception ex)
			{
				_teOwner.ReportError(ex);
			}

			lock (_syncLock)
			{
				// Cleared before TaskComplete so that HasTask no longer sees the finished task.
				_trCurrentTask = default(TRun);
			}

			try
			{
				_teOwner.TaskComplete(task);
			}
			catch (Exception ex)
			{
				_teOwner.ReportError(ex);
			}

			//	We weren't using threads managed by executor,
			//	so stop here
			return true;
		}

		internal override void AbandonActivity()
		{
			// The task is read under the lock but abandoned outside it, so Abandon can call back
			// into this executor.
			ITask tsk = null;
			lock (_syncLock)
			{
				tsk = _trCurrentTask;
			}

			if (tsk != null)
			{
				try
				{
					tsk.Abandon();
				}
				catch (Exception ex)
				{
					_teOwner.ReportError(ex);
				}
			}
		}
		#endregion
	}
}
