/*
 * A manager thread takes tasks from a TaskQueue and hands them to an executor, which is either a
 * pool or a dedicated thread. The executor reports back through the ITaskManager callbacks, which
 * count executed and failed tasks and wake the manager. The manager loop checks whether the
 * executor has capacity for the current queue length and pops a task. If the executor will not
 * take the task, it goes back on the queue. The loop then sleeps for the OnIdle timeout until
 * WakeManager or a stop interrupts it.
 */
using System;
using WelmeLio.Core.Architecture.Threading.Model;
using WelmeLio.Core.Architecture.Threading.Executor;

namespace WelmeLio.Core.Architecture.Threading
{
    public class ThreadQueue<TRun, TExe> : ThreadBase, ITaskManager, ITaskExecutor
        where TExe : Executor.Executor<TRun>
        where TRun : class, ITask
    {
        // Public
        public ThreadQueue()
        {
            _lstTasks = new TaskQueue<TRun>( this );

            // ExecutorPool is chosen only when TExe is exactly ExecutorPool<TRun>; any other TExe
            // gets an ExecutorThread<TRun>.
            if( typeof(TExe) == typeof(ExecutorPool<TRun>) )
                _etExecutor = (TExe)((object)ExecutorPool<TRun>.Create( this ));
            else
                _etExecutor = (TExe)((object)ExecutorThread<TRun>.Create( this ));
        }
        protected override void DisposeObject(bool bDisposing)
        {
            base.DisposeObject(bDisposing);
        }

        public TExe Executor => _etExecutor;
        public virtual string Name
        {
            get
            {
                return GetThreadName();
            }
        }
        public ThreadState.Status Status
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

        public int TasksQueued
        {
            get
            {
                lock (SyncObject)
                {
                    this._CheckDisposed();
                    return _lstTasks.Count;
                }
            }
        }

        public int TasksExecuted
        {
            get
            {
                lock (SyncObject)
                {
                    this._CheckDisposed();
                    return _intTasksExecuted;
                }
            }
        }

        public int TasksErrored => _intTasksErrored;
        public bool IsRunning()
        {
            return Thread_Running;
        }

        protected virtual int OnIdle()
        {
            return 5000;
        }
        protected virtual void OnTaskStarting(TRun task)
        {
        }
        protected virtual void OnTaskComplete(TRun task)
        {
        }

        protected override void OnCallerStarting()
        {
            // The counters are reset at every start, so they cover only the current run.
            _intTasksExecuted = 0;
            _intTasksErrored = 0;

            base.OnCallerStarting();
        }
        protected sealed override void OnRun()
        {
            while( Thread_Required )
            {
                LastAction_Stamp();

                if( this._etExecutor.CheckAvailable( _lstTasks.Count ) == true )
                {
                    TRun	tRun = this._lstTasks.Pop();

                    if( tRun != null )
                    {
                        // Continuing straight to the next iteration drains the queue without
                        // sleeping while the executor keeps accepting tasks.
                        if( tRun.IsExecuting() || this._etExecutor.ExecuteTask( tRun ) == true )
                            continue;

                        // A task the executor refused is pushed back with UnPop, and the loop then
                        // waits for the idle period before trying again.
                        this._lstTasks.UnPop( tRun );
                    }
                }
                if( !Thread_Required )
                    break;

                // OnIdle defaults to 5000 ms. A value of 0 or less skips the wait, so the loop
                // polls continuously.
                int	intTimeOut = OnIdle();

                if( intTimeOut > 0 )
                    Thread_Wait( intTimeOut );
            }
        }

        protected override void OnCallerStopping()
        {
            // On stop, queued tasks are discarded and the executor is told to abandon its work
            // before the base class waits for the manager thread.
            _lstTasks.Clear();
            _etExecutor.AbandonActivity();
            
            base.OnCallerStopping();
        }

        protected override string GetThreadName()
        {
            return this.GetType().Name + "-Man";
        }

        protected TaskQueue<TRun> Task_List
        {
            get
            {
                return _lstTasks;
            }
        }

        protected bool IsTaskInProcess( Predicate<TRun> predFind, bool bCheckList )
        {
            // With bCheckList false, only tasks already held by the executor are considered.
            if( bCheckList && this._lstTasks.Contains(predFind) )
                return true;

            if( this._etExecutor.HasTask(predFind) )
                return true;

            return false;
        }
        protected void KillTask( Predicate<TRun> predFind )
        {
            // Queued matches are removed before in-flight ones are abandoned, so the manager
            // cannot hand a matching task to the executor in between.
            this._lstTasks.RemoveAll(predFind);
            this._etExecutor.AbandonTask(predFind);
        }

        // Task Manage Interface
        void ITaskManager.WakeManager()
        {
            // Wakes the manager from its idle wait. If the manager is busy, the wake stays pending
            // until its next Thread_Wait.
            this.Thread_Wake();
        }
        void ITaskManager.TaskStarting( ITask task )
        {
            this.OnTaskStarting( (TRun)task );
        }
        void ITaskManager.ReportError( Exception expError )
        {
            // Each error reported by the executor is counted and then raised through
            // OnThreadError, which logs it and fires ThreadError.
            _intTasksErrored++;
            this.OnThreadError( expError );
        }
        void ITaskManager.TaskComplete( ITask task )
        {
            _intTasksExecuted++;
            this.OnTaskComplete( (TRun)task );
        }

        private readonly TaskQueue<TRun>			_lstTasks;
        private readonly TExe						_etExecutor;
        private volatile int						_intTasksExecuted = 0;
        private volatile int						_intTasksErrored = 0;
    }
}
