/*
 * Runs work items in the background through a Dispatcher that it owns, and can also run the same
 * kind of action synchronously on the calling thread. Callers either use the shared Messenger
 * instance or build their own instance with CreatePrivate. Every Start overload ends in one of two
 * paths. One creates an IAsynAction from a factory and wraps it in a TaskEmbedded. The other wraps
 * a caller-supplied delegate in a TaskCallback. Both paths queue the task on the dispatcher, raise
 * TaskStarting and hand back the task's tracker. The TaskStarting and TaskComplete handlers are
 * stored under a single lock object.
 */
using System;
using System.Threading;

using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.Architecture.Specific;
using WelmeLio.Core.Architecture.Events;

namespace WelmeLio.Core.Architecture
{
    public class Background : IDisposable
    {
        // Public
        public void Dispose()
        {
            // Disposing explicitly passes true so the dispatcher is released, and the finaliser is
            // then suppressed because nothing is left for it to do.
            this.DisposeObject(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void DisposeObject(bool bDisposing)
        {
            if (!_bDisposed)
            {
                if (bDisposing)
                {
                    // The null check and the reset to null make a second Dispose call skip the
                    // dispatcher rather than disposing it twice.
                    if (_dispatcherWorker != null)
                    {
                        _dispatcherWorker.Dispose();
                        _dispatcherWorker = null;
                    }
                }
            }

            // The flag is set even on the finaliser path, where bDisposing is false and the
            // dispatcher is left alone.
            _bDisposed = true;
        }

        // Protected
        protected bool Disposed => _bDisposed;
        protected void ThrowIfDisposed()
        {
            if (_bDisposed)
                throw new ObjectDisposedException(this.GetType().FullName);
        }


        // Private 
        #region Private Implementation...
        private bool _bDisposed = false;

        private readonly object _syncLock = new object();
        private Dispatcher _dispatcherWorker;
        #endregion



        /// <summary>
        ///     Finaliser.
        /// </summary>
        ~Background()
        {
            // The finaliser passes false, so it never touches _dispatcherWorker, which may already
            // have been finalised by then.
            DisposeObject(false);
        }

        #region Singleton and Ctor
        // Ctor
        private Background( ThreadPriority threadPriority )
        {
            // Each instance owns exactly one Dispatcher, created with this instance as its owner
            // and with the requested thread priority.
            _dispatcherWorker = new Dispatcher( this, threadPriority );
        }

        // Singleton, background task
        public static Background Messenger
        {
            get
            {
                // The shared instance is created lazily on first access at BelowNormal priority.
                // Unlike CreatePrivate, this getter neither sets Enabled nor changes the
                // executor's thread count.
                if ( s_mediatorInstance == null )
                    s_mediatorInstance = new Background(ThreadPriority.BelowNormal);

                return s_mediatorInstance;
            }
        }

        // Singleton internals
        private static Background   s_mediatorInstance;
        #endregion

        #region Creation
        // Just create an instance for private use...
        public static Background CreatePrivate()
        {
            return Background.CreatePrivate( ThreadPriority.BelowNormal, null );
        }
        public static Background CreatePrivate( ThreadPriority threadPriority, int? threadCount = null )
        {
            Background inst = new Background( threadPriority );

            // A null threadCount leaves the executor at whatever RequiredThreads the Dispatcher
            // starts with.
            if ( threadCount != null )
                inst._dispatcherWorker.Executor.RequiredThreads = threadCount.Value;

            // A private instance is switched on before it is returned, so tasks started on it
            // straight away are dispatched.
            inst.Enabled = true;
            return inst;
        }
        #endregion

        // Class members
        #region Public properties
        public bool Enabled
        {
            set
            {
                _dispatcherWorker.Enabled = value;
            }
            get
            {
                return _dispatcherWorker.Enabled;
            }
        }

        public int TaskCount
        {
            get
            {
                // Counts waiting tasks plus executor threads in use. For example, 3 queued and 2
                // running gives 5, and the count drops to 0 only when both parts are empty.
                return _dispatcherWorker.TasksQueued + _dispatcherWorker.Executor.UsedThreads;
            }
        }
        #endregion

        #region Events
        // Public events
        public event TaskEventDelegate TaskStarting
        {
            add
            {
                lock (_syncLock)
                {
                    // Subscriptions change under _syncLock so that they cannot interleave with the
                    // copy taken in OnTaskStarting.
                    _evntTaskStarting += value;
                }
            }
            remove
            {
                lock (_syncLock)
                {
                    _evntTaskStarting -= value;
                };
            }
        }

        private event TaskEventDelegate _evntTaskStarting;
        protected virtual void OnTaskStarting(ITracker tracker)    // Called on Threads!!
        {
            TaskEventDelegate evnt;

            // The delegate is copied under the lock and invoked outside it, so handlers run
            // without holding _syncLock.
            lock (_syncLock)
                evnt = _evntTaskStarting;

            if (evnt != null)
                evnt(this, new TaskEventEventArgs(tracker));
        }



        public event TaskEventDelegate TaskComplete
        {
            add
            {
                lock (_syncLock)
                {
                    _evntTaskComplete += value;
                }
            }
            remove
            {
                lock (_syncLock)
                {
                    _evntTaskComplete -= value;
                };
            }
        }

        // Protected events
        private event TaskEventDelegate _evntTaskComplete;
        /// <summary>
        /// The lock-then-invoke pattern is the same as in OnTaskStarting. This raiser is protected
        /// internal, so code elsewhere in the assembly can report completion.
        /// </summary>
        protected internal virtual void OnTaskComplete(ITracker tracker)
        {
            TaskEventDelegate evnt;

            lock (_syncLock)
                evnt = _evntTaskComplete;

            if (evnt != null)
                evnt(this, new TaskEventEventArgs(tracker));
        }
        #endregion

        #region Start
        // Task Start and Wait functions
        public ITracker<Reply> Start<TAction>()
            where TAction : IAsynAction<Message, Reply>
        {
            // The parameterless form uses Message.Empty as the input and registers no completion
            // callback.
            return Start<TAction, Message, Reply>(Message.Empty, null);
        }

        public ITracker<TResult> Start<TAction, TParameter, TResult>(TParameter paramIn)
            where TAction: IAsynAction<TParameter, TResult>
        {
            return Start<TAction, TParameter, TResult>(paramIn, null);
        }

        // Thread, create the action by type and start it on a pool thread
        public ITracker<TResult> Start<TAction, TParameter, TResult>(TParameter paramIn, Action< ITracker<TResult> > actComplete )
            where TAction: IAsynAction<TParameter, TResult>
        {
            // The lambda delays construction, so the action instance is only created inside the
            // factory-based Start overload, once per call.
            Func<IAsynAction<TParameter, TResult>> func = () => CreateAction<TParameter, TResult>( typeof(TAction) );
            return this.Start<TParameter, TResult>( paramIn, func, actComplete );
        }

        // Thread, set delegate in the action to call...
        public ITracker<TResult> Start<TParameter, TResult>(TParameter paramIn, Action<Monitor< TParameter, TResult >> actExecute)
        {
            return Start<TParameter, TResult>( paramIn, actExecute, null );
        }

        
        // Thread, create the action to call on a pool thread
        public ITracker<TResult> Start<TParameter, TResult>(TParameter paramIn, Func< IAsynAction<TParameter, TResult> > funcCreateAction, Action< ITracker<TResult> > actComplete )
        {
            TaskEmbedded<TParameter, TResult> task;
            // If the factory returns null, for example when CreateAction finds no usable
            // constructor, the Initialise call below dereferences that null.
            IAsynAction<TParameter, TResult>  action = funcCreateAction();

            task = new TaskEmbedded<TParameter, TResult>(paramIn, action, actComplete);
            // Initialise runs before QueueTask, because once the task is queued the dispatcher may
            // pick it up on another thread.
            action.Initialise(task.Monitor);

            _dispatcherWorker.QueueTask(task);

            // TaskStarting is raised on the calling thread after queueing, so the task may already
            // be running when handlers see it.
            this.OnTaskStarting(task.Tracker);
            return task.Tracker;
        }

        // Thread, set delegate in the action to call...
        public ITracker<TResult> Start<TParameter, TResult>(TParameter paramIn, Action<Monitor<TParameter, TResult>> actExecute, Action< ITracker<TResult> > actComplete )
        {
            TaskCallback<TParameter, TResult> task;

            // The callback form has no action object to initialise; actExecute receives the task's
            // Monitor when the task runs.
            task = new TaskCallback<TParameter, TResult>(paramIn, actExecute, actComplete );
            _dispatcherWorker.QueueTask(task);

            this.OnTaskStarting(task.Tracker);
            return task.Tracker;
        }
        #endregion

        #region Run
        // Create the action by type and run it on the current thread
        public TResult Run<TAction, TParameter, TResult>(TParameter paramIn)
            where TAction: IAsynAction<TParameter, TResult>
        {
            Func<IAsynAction<TParameter, TResult>> func = () => CreateAction<TParameter, TResult>( typeof(TAction) );
            return this.Run<TParameter, TResult>(paramIn, func );
        }
        
        // Run the action on the current thread...
        public TResult Run<TParameter, TResult>(TParameter paramIn, Func< IAsynAction<TParameter, TResult> > funcCreateAction )
        {
            IAsynAction<TParameter, TResult>    action = funcCreateAction();
            // This monitor is created with null as its first argument and is never queued, so the
            // whole lifecycle below happens on the current thread.
            Monitor<TParameter, TResult>        monitor = new Monitor<TParameter, TResult>( null, paramIn );

            // Errors are logged and stored on the monitor, then rethrown to the caller.
            try
            {
                monitor.TaskStarted();
                action.Initialise(monitor);
                
                action.Execute(monitor);
                monitor.TaskComplete();
            }
            catch( Exception expError )
            {
                // The failure is logged and recorded on the monitor before the exception is
                // rethrown, so TaskComplete runs on both the success path and the error path.
                AppLog.Output.WriteError( "Executing task '" + action + "'.", "Embedded Task", expError );
                monitor.TaskComplete( expError );
                throw;
            }

            // The result is read only after a successful TaskComplete; any exception leaves
            // through the rethrow instead.
            return monitor.Result;
        }
        #endregion
    

        #region General
        public bool IsTaskRunning( Type typeTask )
        {
            return _dispatcherWorker.IsTaskRunning( typeTask );
        }

        public void CancelTask( Type typeTask )
        {
            _dispatcherWorker.CancelTask( typeTask );
        }

        public void WaitAllComplete()
        {
            // Blocks the caller by polling every 150 ms until nothing is queued and no executor
            // thread is in use. It returns at once if both are already zero.
            while( _dispatcherWorker.TasksQueued > 0 || _dispatcherWorker.Executor.UsedThreads > 0 )
            {
                System.Threading.Thread.Sleep( 150 );
            }
        }
        #endregion

        #region Helpers
        private IAsynAction<TParameter, TResult> CreateAction<TParameter, TResult>( Type typeAction )
        {
            IAsynAction<TParameter, TResult>  actReturn = null;
            // Looks up a parameterless instance constructor, public or non-public, so action types
            // can keep their constructor hidden.
            var    wuConstructor = typeAction.GetConstructor( System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public, null, Type.EmptyTypes, null );

            if ( wuConstructor != null )
                actReturn = wuConstructor.Invoke( null ) as IAsynAction<TParameter, TResult>;

            return actReturn;
        }
        #endregion
    }
}
