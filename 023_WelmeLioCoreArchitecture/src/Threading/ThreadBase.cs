/*
 * Provides a lifecycle for a worker loop, implemented by subclasses through OnRun. Thread_Start
 * runs the loop on a dedicated thread, and Thread_Run runs it on the caller's thread. A
 * ThreadState object tracks the sequence Stopped, Starting, Running, Stopping and back to Stopped.
 * One lock object guards the fields, serialises the start and stop calls, and also serves as the
 * monitor that Thread_Wait and Thread_Wake use to put the loop to sleep and wake it. Errors raised
 * on either side are kept as the first LastError since the last start. They are rethrown to the
 * caller as DelayedThreadException when starting, running or stopping ends.
 */
using System;
using System.Threading;
using WelmeLio.Core.Architecture.Threading.Extras;
using WelmeLio.Core.Architecture.Threading.Model;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;

namespace WelmeLio.Core.Architecture.Threading
{
    /// <summary>
    ///     <para>Base class for creating threads.</para>
    /// </summary>

    public abstract class ThreadBase : IStartableStatus, IDisposable
    {
        // Public
        public void Dispose()
        {
            // Dispose holds _syncLock while stopping, so _StopThread's Monitor.Exit/Enter pair
            // releases this same hold while it waits for the worker.
            lock( _syncLock )
            {
                this.DisposeObject( true );
                GC.SuppressFinalize( this );
            }
        }
        protected virtual void DisposeObject( bool bDisposing )
        {
            if( !_bDisposed )
            {
                // Only explicit disposal stops the thread; the finaliser path leaves any worker
                // thread alone.
                if( bDisposing )
                    _StopThread();
            }

            _bDisposed = true;
        }

        // Protected
        protected bool Disposed => _bDisposed;
        protected void _CheckDisposed()
        {
            if( _bDisposed )
                throw new ObjectDisposedException( this.GetType().FullName );
        }

        // Private 
        #region Private Implementation...
        private bool _bDisposed = false;

        /// <summary>
        ///     Finaliser.
        /// </summary>
        ~ThreadBase()
        {
            lock( _syncLock )
                this.DisposeObject( false );
        }
        #endregion
        /// <summary>
        ///     Returns true if the thread has state indicating it is running.
        /// </summary>

        public bool Running
        {
            get
            {
                return Thread_Running;
            }
        }
        public ThreadState.Status Status
        {
            get
            {
                return Thread_Status;
            }
        }

        /// <summary>
        ///     Returns the tracker marked on each thread action.
        /// </summary>

        public ActivityTrack		LastAction
        {
            get
            {
                return _atLastAction;
            }
        }
        /// <summary>
        ///     Returns any error thrown while the thread was stopping or running.
        ///     This is set to null every time it is started.
        /// </summary>

        public Exception	LastError
        {
            get
            {
                lock( _syncLock )
                    return _expThreadError;
            }
            // Only the first error since the last reset is kept. Later errors are ignored until
            // Thread_Run or _StartThread set the field back to null.
            private set
            {
                lock( _syncLock )
                {
                    if( _expThreadError == null )
                        _expThreadError = value;
                }
            }
        }

        /// <summary>
        ///     Event fired when the thread calls OnThreadStarting - called during the
        ///     thread start up, but this is before the WaitForStart has returned in
        ///     the caller.
        ///     This event is fired within a lock - try not to access processes that block
        ///     in your handler or the ThreadBase code will also block.
        /// </summary>

        public event EventHandler		CallerStarting
        {
            add
            {
                lock( _syncLock )
                {
                    _CheckDisposed();
                    _evntCallerStarting += value;
                }
            }
            remove
            {
                lock( _syncLock )
                {
                    _CheckDisposed();
                    _evntCallerStarting -= value;
                }
            }
        }

        private event EventHandler		_evntCallerStarting;
        protected virtual void OnCallerStarting()
        {
            EventHandler	evnt;

            lock( _syncLock )
                evnt = _evntCallerStarting;

            if( evnt != null )
                evnt( this, EventArgs.Empty );
        }
        /// <summary>
        ///     Event fired on the new thread before it is marked as running.
        /// </summary>
        public event EventHandler		ThreadStarted
        {
            add
            {
                lock( _syncLock )
                {
                    _CheckDisposed();
                    _evntThreadStarted += value;
                }
            }
            remove
            {
                lock( _syncLock )
                {
                    _CheckDisposed();
                    _evntThreadStarted -= value;
                }
            }
        }

        private event EventHandler		_evntThreadStarted;
        protected virtual void OnThreadStarted()
        {
            EventHandler	evnt;

            lock( _syncLock )
                evnt = _evntThreadStarted;

            if( evnt != null )
                evnt( this, EventArgs.Empty );
        }
        /// <summary>
        ///     Event fired after the thread has stopped with an error.
        /// </summary>

        public event ThreadErrorEventHandler		ThreadError
        {
            add
            {
                lock( _syncLock )
                {
                    _CheckDisposed();
                    _evntThreadError += value;
                }
            }
            remove
            {
                lock( _syncLock )
                {
                    _CheckDisposed();
                    _evntThreadError -= value;
                }
            }
        }

        private event ThreadErrorEventHandler	_evntThreadError;
        protected virtual void OnThreadError( Exception expError )
        {
            AppLog.Output.WriteError( "Reported thread error", expError );

            ThreadErrorEventHandler	evnt;

            lock( _syncLock )
                evnt = _evntThreadError;

            if( evnt != null )
                evnt( this, new ThreadErrorEventArgs( expError ) );
        }

        /// <summary>
        ///     called after the thread has been stopped with ThreadAbortException.
        /// </summary>
        protected virtual void OnThreadAborted( ThreadAbortException expError )
        {
        }
        /// <summary>
        ///     Event fired when the thread caller has called stop and we are about
        ///     to wait for the thread main function to exit.
        /// </summary>
        public event EventHandler		CallerStopping
        {
            add
            {
                lock( _syncLock )
                {
                    _CheckDisposed();
                    _evntCallerStopping += value;
                }
            }
            remove
            {
                lock( _syncLock )
                {
                    _CheckDisposed();
                    _evntCallerStopping -= value;
                }
            }
        }

        private event EventHandler		_evntCallerStopping;
        protected virtual void OnCallerStopping()
        {
            EventHandler	evnt;

            lock( _syncLock )
                evnt = _evntCallerStopping;

            if( evnt != null )
                evnt( this, EventArgs.Empty );
        }
        /// <summary>
        ///     Event fired by OnThreadStopped after the thread's run method has exited.
        /// </summary>

        public event EventHandler		ThreadStopped
        {
            add
            {
                lock( _syncLock )
                {
                    _CheckDisposed();
                    _evntThreadStopped += value;
                }
            }
            remove
            {
                lock( _syncLock )
                {
                    _CheckDisposed();
                    _evntThreadStopped -= value;
                }
            }
        }

        private event EventHandler		_evntThreadStopped;
        protected virtual void OnThreadStopped( bool bIntended )
        {
            EventHandler	evnt;

            lock( _syncLock )
                evnt = _evntThreadStopped;

            if( evnt != null )
                evnt( this, EventArgs.Empty );
        }

        protected virtual string GetThreadName()
        {
            return this.GetType().Name;
        }
        /// <summary>
        ///     Called by a class derived from ThreadBase to run on the calling thread.  The run will stop
        ///     if an error is thrown - you can call IsRunning to see if the thread is still alive.
        /// </summary>

        protected void Thread_Run()
        {
            if( !_tsState.TestState( ThreadState.Status.Stopped ) )
                return;     // Not stopped - do not run!

            try
            {
                _tsState.State = ThreadState.Status.Starting;
                _expThreadError = null;		// Reset last error flag
                _thrWorker = null;

                // In Thread_Run mode, the starting event and the loop itself both run
                // synchronously on the caller's thread, with _thrWorker left null.
                OnCallerStarting();
                _ThreadMain();
            }
            catch( Exception e )
            {
                // Errors from OnCallerStarting are captured here. Errors from OnRun are captured
                // inside _ThreadMain, so both reach the rethrow below.
                LastError = e;
            }
            try
            {
                // By this point _ThreadMain has already reset the state to Stopped. Setting
                // Stopping here lets OnCallerStopping run in a consistent state before the final
                // reset.
                _tsState.State = ThreadState.Status.Stopping;
                OnCallerStopping();
            }
            catch( Exception e )
            {
                LastError = e;
            }

            _ResetState();

            // The error is thrown only after the state has been reset, so a failed run can be
            // started again.
            if( _expThreadError != null )
                throw new DelayedThreadException( "Starting thread", _expThreadError );
        }

        protected void Thread_Start()
        {
            lock( _syncLock )
            {
                _CheckDisposed();
                _StartThread();
            }
        }

        protected void Thread_Stop()
        {
            lock( _syncLock )
            {
                _CheckDisposed();
                _StopThread();
            }
        }

        protected void Thread_Restart()
        {
            lock( _syncLock )
            {
                _CheckDisposed();

                // A restart happens only when a dedicated worker thread exists; nothing is done in
                // Thread_Run mode or when the thread is stopped.
                if( _thrWorker != null )
                {
                    _StopThread();
                    _StartThread();
                }
            }
        }

        protected ThreadState.Status	Thread_Status
        {
            get
            {
                lock( _syncLock )
                {
                    _CheckDisposed();
                    return _tsState.State;
                }
            }
        }

        protected internal ThreadPriority Thread_Priority
        {
            set
            {
                lock( _syncLock )
                {
                    _CheckDisposed();

                    if( _tpPriority != value )
                    {
                        _tpPriority = value;

                        if( _thrWorker != null )
                            _thrWorker.Priority = _tpPriority;
                    }
                }
            }
            get
            {
                lock( _syncLock )
                {
                    _CheckDisposed();
                    return _tpPriority;
                }
            }
        }

        protected bool Thread_Background
        {
            get
            {
                lock( _syncLock )
                {
                    _CheckDisposed();
                    return _bBackground;
                }
            }
            set
            {
                lock( _syncLock )
                {
                    _CheckDisposed();
                    _bBackground = value;

                    if( _thrWorker != null )
                        _thrWorker.IsBackground = _bBackground;
                }
            }
        }

        protected int Thread_ExitAbortTime		// Max time to wait for thread per call for OnExit before aborting - default is infinity (-ve)
        {
            set
            {
                lock( _syncLock )
                {
                    _CheckDisposed();

                    // Changing the abort time once a stop is under way would race with the
                    // snapshot that _StopThread takes.
                    if( _tsState.TestState( ThreadState.Status.Stopping ) )		// Too late to call this method now
                        throw new ThreadStateException( "The thread is stopping - ExitAbortTime can not be set now." );

                    _intExitAbortTime = value;
                    // Clamped to the range -1 to 5000. For example, -20 becomes -1, meaning never
                    // abort, and 10000 becomes 5000, the state wait limit.
                    _intExitAbortTime = Math.Max( -1, _intExitAbortTime );
                    _intExitAbortTime = Math.Min( _intStateWaitTime, _intExitAbortTime );
                }
            }
            get
            {
                lock( _syncLock )
                {
                    _CheckDisposed();
                    return _intExitAbortTime;
                }
            }
        }

        protected bool Thread_Wait(int nTimeOut)
        {
            bool	bWake = false;

            lock( _syncLock )
            {
                _CheckDisposed();

                // A wake that arrives while the loop is busy is remembered, so the next wait
                // returns at once instead of sleeping for the full timeout.
                if( _bWakePending )		// A pending wake - return immediately without waiting...
                    bWake = true;
                else
                    bWake = Monitor.Wait( _syncLock, nTimeOut );

                // The pending flag is cleared after either outcome, so one wake satisfies exactly
                // one wait.
                _bWakePending = false;
            }
            return bWake;
        }

        protected bool Thread_WaitState(ThreadState.Status status, int nTimeOut)
        {
            return _tsState.WaitForState( status, nTimeOut );
        }

        protected void Thread_Wake()
        {
            lock( _syncLock )
            {
                _CheckDisposed();
                _bWakePending = true;
                // Pulse wakes one waiter; Thread_Wait is the only waiter on this lock shown here.
                Monitor.Pulse( _syncLock );
            }
        }

        protected bool Thread_Running
        {
            get
            {
                return _tsState.IsRunning();
            }
        }

        protected bool Thread_Stable
        {
            get
            {
                return _tsState.IsStable();
            }
        }

        protected bool Thread_Required
        {
            get			// Generally means the same as Running, but will be false when stopping...
            {
                return _tsState.IsRunning();
            }
        }

        protected void LastAction_Stamp()
        {
            _atLastAction.Mark();
        }

        protected object SyncObject => _syncLock;

        private void _ThreadMain()
        {
            // The activity tracker is marked on entry and on exit, so LastAction shows when the
            // loop began and when it ended.
            _atLastAction.Mark();

            try
            {
                OnThreadStarted();
                // The state becomes Running only after the ThreadStarted handlers return.
                // _StartThread is waiting for this change away from Starting.
                _tsState.State = ThreadState.Status.Running;

                try
                {
                    OnRun();
                }
                catch( ThreadAbortException ee )
                {
                    // ResetAbort stops the abort from being raised again at the end of the catch,
                    // so OnThreadStopped and the state reset still run.
                    Thread.ResetAbort();	// Can stop this being rethrown...
                    OnThreadAborted( ee );
                }
                catch( Exception e )		// We can swallow the error here since we save it ready to throw on the caller's thread when they call stop - exit function will be called before exit...
                {
                    LastError = e;
                    OnThreadError( e );
                }

                // A true argument means a stop had been requested. False means OnRun returned or
                // failed without a stop request.
                OnThreadStopped( _tsState.TestState( ThreadState.Status.Stopping ) );
            }
            catch( Exception e )
            {
                // This catches errors from the start and stop handlers themselves, and resets an
                // abort that arrives outside OnRun.
                LastError = e;
                if( e is ThreadAbortException )
                    Thread.ResetAbort();
            }
            _atLastAction.Mark();

            // The Stopped state is set under the lock, and it is the state that _StopThread waits
            // for.
            lock( _syncLock )
                _ResetState();		// The caller might call stop at this point...
        }

        private void _StartThread()
        {
            // _StartThread must be entered with _syncLock held. It returns without any action
            // unless the state is Stopped.
            if( _tsState.TestState( ThreadState.Status.Stopped ) != true )		// Not stopped - can not start - fail silently?!?
                return;

            try
            {
                _tsState.State = ThreadState.Status.Starting;
                _expThreadError = null;		// Reset last error flag

                _thrWorker = new Thread( _ThreadMain );
                _thrWorker.Priority = _tpPriority;
                _thrWorker.IsBackground = _bBackground;
                _thrWorker.Name = this.GetThreadName();

                // OnCallerStarting runs on the caller's thread, under the lock and before the
                // worker starts.
                OnCallerStarting();
                _thrWorker.Start();

                try
                {
                    // The lock is released while waiting, because the worker takes _syncLock in
                    // OnThreadStarted. The wait is capped at 5000 ms, and the lock is retaken in
                    // the finally block so that the caller's lock stays balanced.
                    Monitor.Exit( _syncLock );
                    _tsState.WaitForNotState( ThreadState.Status.Starting, _intStateWaitTime );
                }
                finally
                {
                    Monitor.Enter( _syncLock );
                }
            }
            catch( Exception e )
            {
                LastError = e;
                _ResetState();
            }

            // This also throws when the worker has already recorded an error from OnRun during the
            // start wait.
            if( _expThreadError != null )
                throw new DelayedThreadException( "Starting thread", _expThreadError );
        }

        private void _StopThread()
        {
            // Unless the state is Running, the stop request does nothing, including while the
            // thread is still Starting.
            if( _tsState.TestState( ThreadState.Status.Running ) != true )		// Not running - can not be stopped - fail silently?!?
                return;

            if( _thrWorker != null )
            {
                _tsState.State = ThreadState.Status.Stopping;

                // When called from the worker thread itself, the method only marks Stopping and
                // skips waiting, since the thread cannot wait for its own exit.
                if( _thrWorker != Thread.CurrentThread )
                {
                    // The flag and the PulseAll make a loop parked in Thread_Wait return at once
                    // and see that Thread_Required is false.
                    _bWakePending = true;
                    Monitor.PulseAll( _syncLock );

                    try
                    {
                        // The abort time and the 5000 ms budget are captured before the lock is
                        // released, so the waits below use the values in effect at the stop
                        // request.
                        int	intExitAbortTime = _intExitAbortTime;
                        TimeRemaining   trRemaining = new TimeRemaining( _intStateWaitTime );

                        Monitor.Exit( _syncLock );

                        try
                        {
                            OnCallerStopping();
                        }
                        catch( Exception e )
                        {
                            LastError = e;
                        }
                        // A non-negative abort time gives the worker that many milliseconds to
                        // reach Stopped before it is aborted. After that, any time left in the
                        // shared budget is still spent waiting.
                        if( intExitAbortTime > -1 )
                        {
                            if( _tsState.WaitForState( ThreadState.Status.Stopped, intExitAbortTime ) == false )
                                _thrWorker.Abort();
                        }
                        _tsState.WaitForState( ThreadState.Status.Stopped, trRemaining );
                    }
                    finally
                    {
                        Monitor.Enter( _syncLock );
                    }
                }

                if( _expThreadError != null )
                    throw new DelayedThreadException( "Stopping thread", _expThreadError );
            }
            else
            {
                // This branch is reached when _thrWorker is null, which is Thread_Run mode. The
                // method only flags the loop to end, because the run returns on its own caller's
                // thread.
                _tsState.State = ThreadState.Status.Stopping;
                _bWakePending = true;
                Monitor.PulseAll( _syncLock );
            }
        }

        private void _ResetState()
        {
            _bWakePending = false;
            _thrWorker = null;
            _tsState.State = ThreadState.Status.Stopped;
        }

        /// <summary>
        /// Implementations usually loop while Thread_Required is true and call Thread_Wait between
        /// units of work, so that stop requests and wakes take effect.
        /// </summary>
        protected abstract void OnRun();


        private readonly object					_syncLock = new object();
        private ThreadPriority					_tpPriority = ThreadPriority.BelowNormal;
        private bool							_bBackground   = true;		// True - the thread will not keep the app from closing...
        private readonly ThreadState			_tsState = new ThreadState();
        private readonly ActivityTrack			_atLastAction = new ActivityTrack();
        private Thread							_thrWorker = null;
        private Exception						_expThreadError = null;
        private int								_intExitAbortTime = -1;
        private bool							_bWakePending = false;
        /// <summary>
        /// Bounds both the wait for a new thread to leave Starting and the total wait for a
        /// stopping thread to reach Stopped.
        /// </summary>
        private readonly int					_intStateWaitTime = 5000;   // 5 seconds
    }
}
