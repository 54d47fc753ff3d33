/*
 * Worker thread that pulls tasks from a TaskQueue and hands them to an executor, chosen in the
 * constructor from TExe. OnRun loops while running. When the executor reports capacity, it pops a
 * task, drops one that is already executing, and puts a refused one back with UnPop; otherwise it
 * sleeps for the OnIdle interval until woken. The executor calls back through ITaskManager to wake
 * the loop, report errors and count completed tasks. Stopping clears the queue and abandons the
 * executor's work.
 */
using System;
using WelmeLio.Core.Threading.Executor;
using WelmeLio.Core.Threading.Model;

namespace WelmeLio.Core.Threading
{
	public class ThreadQueue<TRun,TExe> : ThreadBase, ITaskManager, ITaskExecutor where TRun : class, ITask
	                                                                              where TExe : Executor.Executor<TRun>
	{
		public ThreadQueue ()
		{
			_lstTasks = new TaskQueue<TRun> ( this );
			Executor<TRun> etExecutor;
			// Any TExe other than ExecutorPool<TRun> gets an ExecutorThread<TRun>, and the cast
			// below must then match TExe.
			if ( typeof ( TExe ) == typeof ( ExecutorPool<TRun> ) )
			{
				etExecutor = ExecutorPool<TRun>.Create ( this );
			}
			else
			{
				etExecutor = ExecutorThread<TRun>.Create ( this );
			}
			_etExecutor = (TExe)( etExecutor );
		}

		protected override void DisposeObject ( bool bDisposing )
		{
			if ( !Disposed )
			{
				if ( bDisposing )
				{
					//dispose managed resources

				}
			}

			base.DisposeObject ( bDisposing );
		}

		~ThreadQueue ()
		{
			lock ( SyncObject )
				DisposeObject ( false );
		} 

		#region public properties

		public  int TaskGap
		{
			get
			{
				return _intTaskGap;
			}
			set
			{
				// Clamped to 0..250 ms: -10 becomes 0 (no pause) and 400 becomes 250.
				value = Math.Max ( 0, value );
				value = Math.Min ( 250, value );
				_intTaskGap = value;
			}
		}


		public  TExe Executor
		{
			get
			{
				return _etExecutor;
			}
		}


		public  virtual string Name
		{
			get
			{
				return GetThreadName ();
			}
		}


		public  ThreadState.Status Status
		{
			get
			{
				return Thread_Status;
			}
		}


		public bool Stable
		{
			get
			{
				return Thread_Stable;
			}
		}


		public  int TasksQueued
		{
			get
			{
				int intRet;
				lock ( SyncObject )
				{
					_CheckDisposed ();
					intRet = _lstTasks.Count;
				}
				return intRet;
			}
		}



		public  int TasksExecuted
		{
			get
			{
				int intRet;
				lock ( SyncObject )
				{
					_CheckDisposed ();
					intRet = _intTasksExecuted;
				}
				return intRet;
			}
		}

		public  int TasksErrored
		{
			get
			{
				return _intTasksErrored;
			}
		}


		public  bool IsRunning ()
		{
			return Thread_Running;
		}
		#endregion

		#region thread overrideables
		//called in lock
		protected virtual int OnIdle ()
		{
			//can be -ve (indefinite), zero (immediate), or +ve (wait time)
			return 5000;
		}

		//called in lock
		protected virtual void OnTaskStarting ( TRun task )
		{
		}

		//called in lock
		protected virtual void OnTaskComplete ( TRun task )
		{
		}

		/// <summary>
		/// The counters restart at zero on every start, on the starting caller's thread before the
		/// worker exists.
		/// </summary>
		protected override void OnCallerStarting ()
		{
			_intTasksExecuted = 0;
			_intTasksErrored = 0;
			base.OnCallerStarting ();
		}

		protected sealed override void OnRun ()
		{
			while ( Thread_Required )
			{
				LastAction_Stamp ();
				Executor<TRun> etExecutor = _etExecutor;
				// CheckAvailable receives the queue length; when it refuses, the loop falls
				// through to the idle wait.
				if ( etExecutor.CheckAvailable ( _lstTasks.Count ) )
				{
					TRun task = _lstTasks.Pop ();
					if ( task != null )
					{
						//if it's already excuting, forget it
						if ( task.IsExecuting () )
							continue;

						Executor<TRun> etExecutorer = _etExecutor;
						if ( etExecutorer.ExecuteTask ( task ) )
						{
							// After a successful hand-off the loop pauses TaskGap ms, or less if
							// woken, before trying the next task.
							if ( _intTaskGap > 0 )
							{
								Thread_Wait ( _intTaskGap );
							}
							continue;
						}
						else
						{
							//un-pop it in the hopes that it's free later
							_lstTasks.UnPop ( task );
						}
					}
				}
				// Re-checked so that a stop requested during this pass returns without calling
				// OnIdle.
				if ( !Thread_Required )
					return;

				// An OnIdle value of zero or below skips the wait, and the loop runs again at
				// once.
				int nIdle = OnIdle ();
				if ( nIdle > 0 )
				{
					Thread_Wait ( nIdle );
				}
			}
		}

		/// <summary>
		/// Runs on the stopping caller's thread before it waits for the worker, so pending tasks
		/// are discarded and the executor abandons its work.
		/// </summary>
		protected override void OnCallerStopping ()
		{
			_lstTasks.Clear ();
			Executor<TRun> etExecutor = _etExecutor;
			etExecutor.AbandonActivity ();
			base.OnCallerStopping ();
		}

		protected override string GetThreadName ()
		{
			return GetType().Name + "-Man";
		}
		#endregion

		#region protected members

		protected TaskQueue<TRun> Task_List
		{
			get
			{
				return _lstTasks;
			}
		}

		/// <summary>
		/// When bCheckList is set, queued tasks are searched first; tasks the executor holds are
		/// searched in every case.
		/// </summary>
		protected bool IsTaskInProcess ( Predicate<TRun> predFind, bool bCheckList )
		{
			if ( bCheckList )
			{
				if ( _lstTasks.Contains ( predFind ) )
					return true;
			}

			Executor<TRun> etExecutor = _etExecutor;
			if ( etExecutor.HasTask ( predFind ) )
				return true;

			return false;
		}

		/// <summary>
		/// Removes matching queued tasks, then has the executor abandon matching tasks it already
		/// holds.
		/// </summary>
		protected void KillTask ( Predicate<TRun> predFind )
		{
			_lstTasks.RemoveAll ( predFind );
			Executor<TRun> etExecutor = _etExecutor;
			etExecutor.AbandonTask ( predFind );
			return;
		}
		#endregion

		#region ITaskManager
		/// <summary>
		/// Lets the executor pull OnRun out of its idle or task-gap wait.
		/// </summary>
		void ITaskManager.WakeManager ()
		{
			Thread_Wake ();
		}

		void ITaskManager.TaskStarting ( ITask task )
		{
			OnTaskStarting ( (TRun) task );
		}

		void ITaskManager.ReportError ( Exception expError )
		{
			_intTasksErrored++;
			OnThreadError ( expError );
		}

		/// <summary>
		/// Casts back to TRun; the count is read through TasksExecuted and reset on each start.
		/// </summary>
		void ITaskManager.TaskComplete ( ITask task )
		{
			_intTasksExecuted++;
			OnTaskComplete ( (TRun) task );
		}
		#endregion

		#region private members
		private readonly TExe _etExecutor;
		private readonly TaskQueue<TRun> _lstTasks;
		private int _intTaskGap;
		private volatile int _intTasksExecuted;
		private volatile int _intTasksErrored;
		#endregion
	}

}
