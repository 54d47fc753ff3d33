using System;
using System.Collections;
using System.Diagnostics;
using System.Threading;

namespace WelmeLio.Core.ThreadingOld
{
/// <summary>
/// A thread that executes request.
/// </summary>
public class ThreadBackGround: IDisposable 
{
    /// <summary>
    /// Timeout in milliseconds for every state handshake and the default pause between loop passes
    /// when a handler throws.
    /// </summary>
    private const int			DEFAULT_TIMEOUT = 5000;

    private bool				m_bDisposed = false;
    private Thread				m_thrWorker;
    /// <summary>
    /// Number of outstanding Thread_Hold calls; only the first hold and the last release change the
    /// required state.
    /// </summary>
    private int					m_nHoldCount;
    /// <summary>
    /// Stays null until the first push and is set back to null by Request_Close, so every reader
    /// checks for null first.
    /// </summary>
    private ArrayList			m_alRequests;
    /// <summary>
    /// One lock guards the queue, the hold count, the worker reference and the events, and is also
    /// the wait and pulse object for the worker.
    /// </summary>
    private object				m_objLock = new object();
    private ThreadControl		m_tcState = new ThreadControl();
    //  Event Handling
    public class ErrorUpdateArgs: EventArgs
    {
        private object				objRequest;
        private Exception			expError;

        internal ErrorUpdateArgs(object objRequest, Exception expError)
        {
            this.objRequest = objRequest;
            this.expError = expError;
        }

        public object Request
        {
            get { return this.objRequest; }
        }
        public Exception Error
        {
            get { return this.expError; }
        }
    }
    public delegate void ErrorUpdateHandler(object sender, ErrorUpdateArgs e);

    private event EventHandler m_evntStarting;
    private event EventHandler m_evntStarted;
    private event ErrorUpdateHandler m_evntError;
    private event EventHandler m_evntStopping;
    private event EventHandler m_evntStopped;
    /// <summary>
    /// Event raised when the thread is starting.
    /// </summary>
    public event EventHandler Starting
    {
        add
        {
            lock (this.m_objLock)
            {
                CheckDisposed();
                m_evntStarting += value;
            }
        }
        remove
        {
            lock (this.m_objLock)
            {
                CheckDisposed();
                m_evntStarting -= value;
            }
        }
    }
    /// <summary>
    /// Handle the Starting event. Raise Starting.
    /// </summary>
    protected virtual void OnStarting()
    {
        lock (this.m_objLock)
        {
            // Handlers run while the lock is held, so a handler on another thread that calls into
            // this object would block until they return.
            if (m_evntStarting != null) 
                m_evntStarting(this, EventArgs.Empty);
        }
    }
    /// <summary>
    /// Event raised when the thread started.
    /// </summary>
    public event EventHandler Started
    {
        add
        {
            lock (this.m_objLock)
            {
                CheckDisposed();
                m_evntStarted += value;
            }
        }
        remove
        {
            lock (this.m_objLock)
            {
                CheckDisposed();
                m_evntStarted -= value;
            }
        }
    }
    /// <summary>
    /// Handle the Started event. Raise Started.
    /// </summary>
    protected virtual void OnStarted()
    {
        lock (this.m_objLock)
        {
            if (m_evntStarted != null) m_evntStarted(this, EventArgs.Empty);
        }
    }
    /// <summary>
    /// Event raised when an error occurred in the thread.
    /// </summary>
    public event ErrorUpdateHandler Error
    {
        add
        {
            lock (this.m_objLock)
            {
                CheckDisposed();
                m_evntError += value;
            }
        }
        remove
        {
            lock (this.m_objLock)
            {
                CheckDisposed();
                m_evntError -= value;
            }
        }
    }
    /// <summary>
    /// Handle an error. Raise Error.
    /// </summary>
    protected virtual void OnError(Exception expError)
    {
        lock (this.m_objLock)
        {
            if (m_evntError != null) 
                m_evntError(this, new ErrorUpdateArgs(null, expError));
        }
    }
    /// <summary>
    /// Handle an error of a request. Raise Error.
    /// </summary>
    protected virtual void OnError(object objRequest, Exception expError)
    {
        lock (this.m_objLock)
        {
            if (m_evntError != null) 
                m_evntError(this, new ErrorUpdateArgs(objRequest, expError));
        }
    }
    /// <summary>
    /// Event raised when the thread is stopping.
    /// </summary>
    public event EventHandler Stopping
    {
        add
        {
            lock (this.m_objLock)
            {
                CheckDisposed();
                m_evntStopping += value;
            }
        }
        remove
        {
            lock (this.m_objLock)
            {
                CheckDisposed();
                m_evntStopping -= value;
            }
        }
    }
    /// <summary>
    /// Handle the Stopping event. Raise Stopping.
    /// </summary>
    protected virtual void OnStopping()
    {
        lock (this.m_objLock)
        {
            if (m_evntStopping != null) 
                m_evntStopping(this, EventArgs.Empty);
        }
    }
    /// <summary>
    /// Event raised when the thread has stopped
    /// </summary>
    public event EventHandler Stopped
    {
        add
        {
            lock (this.m_objLock)
            {
                CheckDisposed();
                m_evntStopped += value;
            }
        }
        remove
        {
            lock (this.m_objLock)
            {
                CheckDisposed();
                m_evntStopped -= value;
            }
        }
    }
    /// <summary>
    /// Handle the Stopped event. Raise Stopped.
    /// </summary>
    protected virtual void OnStopped()
    {
        lock (this.m_objLock)
        {
            if (m_evntStopped != null) 
                m_evntStopped(this, EventArgs.Empty);
        }
    }
    /// <summary>
    /// Start the thread. If requests have been queued they are executed.
    /// This function will block as long as needed to guarantee a proper thread start.
    /// </summary>
    /// <returns>true in case of success</returns>
    protected bool Thread_Start()
    {
        bool bReturn;

        lock (this.m_objLock)
        {
            CheckDisposed();

            // A thread object that exists but is no longer alive is replaced by a new one.
            if ((m_thrWorker != null) && (m_thrWorker.IsAlive))
            {
                //  The thread is already running
                bReturn = true;
            }
            else
            {
                //  The thread is not running
                bReturn = _StartThread();
            }
        }

        return bReturn;
    }
    /// <summary>
    /// Stop the thread, all things done (like the queued requets) are canceled.
    /// This function will block as long as needed to guarantee a proper thread stop.
    /// </summary>
    protected void Thread_Stop()
    {
        lock (this.m_objLock)
        {
            CheckDisposed();
            _StopThread();
        }
    }
    /// <summary>
    /// Restart the thread.
    /// </summary>
    /// <returns>true in case of success.</returns>
    protected bool Thread_Restart()
    {
        bool bReturn;

        lock (this.m_objLock)
        {
            CheckDisposed();
            // Stopping closes the queue, so requests pushed before a restart are dropped.
            _StopThread();
            bReturn = _StartThread();
        }
        
        return bReturn;
    }
    /// <summary>
    /// Returns the actual state of the thread.
    /// </summary>
    protected Status Thread_Status
    {
        get
        {
            Status statReturn;

            lock (this.m_objLock)
            {
                CheckDisposed();
                statReturn = m_tcState.ThreadState;
            }
            return statReturn;
        }
    }
    /// <summary>
    /// Hold the thread requests execution.
    /// Counted. this function will block as long as needed.
    /// </summary>
    protected void Thread_Hold()
    {
        lock (this.m_objLock)
        {
            CheckDisposed();
            if (m_thrWorker != null)
            {
                m_nHoldCount++;
                // Nested holds only add to the count; the caller blocks only on the first hold.
                if (m_nHoldCount == 1)
                {
                    m_tcState.RequiredState = Status.OnHold;
                    try
                    {
                        Monitor.PulseAll(this.m_objLock);
                        // The worker takes this lock in Request_Wait, so the lock must be released
                        // while waiting for it to reach OnHold, or both sides would deadlock until
                        // the timeout.
                        Monitor.Exit(this.m_objLock);			//  Exit the monitor so that the thread can itself enter it and change his state
                        m_tcState.WaitForSyncState(DEFAULT_TIMEOUT);
                    }
                    finally
                    {
                        // The lock statement around this code releases the monitor on exit, so it
                        // must be held again here.
                        Monitor.Enter(this.m_objLock);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Release the thread requests execution.
    /// Counted. this function will block as long as needed.
    /// </summary>
    protected void Thread_Release()
    {
        lock (this.m_objLock)
        {
            CheckDisposed();
            if (m_thrWorker != null)
            {
                // An extra release clamps the count at zero instead of going negative.
                m_nHoldCount--;
                if (m_nHoldCount <= 0)
                {
                    m_nHoldCount = 0;
                    m_tcState.RequiredState = Status.Started;
                    try
                    {
                        Monitor.PulseAll(this.m_objLock);
                        Monitor.Exit(this.m_objLock);			//  Exit the monitor so that the thread can itself enter it and change his state
                        // Waits only for the worker to leave the hold, not for it to reach
                        // Started.
                        m_tcState.WaitForNotRequiredState(Status.OnHold, DEFAULT_TIMEOUT);
                    }
                    finally
                    {
                        Monitor.Enter(this.m_objLock);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Wake the thread if possible.
    /// </summary>
    protected void Thread_Wake()
    {
        lock (this.m_objLock)
        {
            CheckDisposed();
            // Ends a Monitor.Wait in Request_Wait early, so the loop runs again before its
            // timeout.
            Monitor.Pulse(this.m_objLock);
        }
    }
    /// <summary>
    /// Gets or set the running state of the thread.
    /// Setting this state behave as Thread_Start or Thread_Stop depending on the value.
    /// Setting it to true is equivalent to Thread_Start().
    /// Setting it to false is equivalent to Thread_Stop().
    /// </summary>
    protected bool Thread_Running
    {
        get
        {
            bool b;

            lock (this.m_objLock)
            {
                CheckDisposed();
                if (m_thrWorker != null)
                {
                    b = m_thrWorker.IsAlive;
                }
                else
                    b = false;
            }
            return b;
        }
        set
        {
            if (value == true) this.Thread_Start();
            else this.Thread_Stop();
        }
    }
    /// <summary>
    /// Returns the running requirement
    /// </summary>
    protected bool Thread_Required
    {
        get
        {
            return this.m_tcState.IsRunning();
        }
    }
    /// <summary>
    /// Get the synchronization object.
    /// Use the sync object to "synchronize" object that you use from both
    /// the GUI thread and the generator thread.
    /// </summary>
    protected object SyncObject
    {
        get { return m_objLock; }
    }
    /// <summary>
    /// Push a new request
    /// </summary>
    protected void Request_Push(object objRequest)
    {
        lock (this.m_objLock)
        {
            CheckDisposed();
            // Pushing before the thread starts creates the queue, and Thread_Start keeps those
            // requests.
            if (m_alRequests == null) m_alRequests = new ArrayList();
            m_alRequests.Add(objRequest);
            Monitor.Pulse(this.m_objLock);			//  Awake the thread if needed
        }
    }
    /// <summary>
    /// Push new requests
    /// </summary>
    protected void Request_Push(ICollection colRequest)
    {
        lock (this.m_objLock)
        {
            CheckDisposed();
            if (m_alRequests == null) m_alRequests = new ArrayList();
            m_alRequests.AddRange(colRequest);
            Monitor.Pulse(this.m_objLock);			//  Awake the thread if needed
        }
    }
    /// <summary>
    /// Push a new high priority request
    /// </summary>
    protected void Request_PushTop(object objRequest)
    {
        lock (this.m_objLock)
        {
            CheckDisposed();
            if (m_alRequests == null) m_alRequests = new ArrayList();
            // A request already queued is moved to the front rather than added twice.
            m_alRequests.Remove(objRequest);
            m_alRequests.Insert(0, objRequest);
            Monitor.Pulse(this.m_objLock);			//  Awake the thread if needed
        }
    }
    /// <summary>
    /// Push new high-priority requests
    /// </summary>
    protected void Request_PushTop(ICollection colRequest)
    {
        lock (this.m_objLock)
        {
            CheckDisposed();
            if (m_alRequests == null) m_alRequests = new ArrayList();
            Request_RemoveRange(colRequest);
            // The collection is inserted as one block in its own order, ahead of everything
            // already queued.
            m_alRequests.InsertRange(0, colRequest);
            Monitor.Pulse(this.m_objLock);			//  Awake the thread if needed
        }
    }
    /// <summary>
    /// Pop a request.
    /// </summary>
    protected object Request_Pop()
    {
        lock (this.m_objLock)
        {
            CheckDisposed();
            // Null means an empty queue, so a null request pushed on purpose looks the same as no
            // request to the loop.
            if (m_alRequests == null) return null;
            if (m_alRequests.Count > 0) 
            {
                object objReturn;

                objReturn = m_alRequests[0];
                m_alRequests.RemoveAt(0);

                return objReturn;
            }
            return null;
        }
    }
    /// <summary>
    /// Remove request once.
    /// </summary>
    protected void Request_Remove(object objRemove)
    {
        lock (this.m_objLock)
        {
            CheckDisposed();
            if (m_alRequests == null) return;
            if (m_alRequests.Count > 0) 
            {
                // Removes only the first equal entry.
                m_alRequests.Remove(objRemove);
            }
        }
    }
    /// <summary>
    /// Remove all request of the given collection
    /// </summary>
    protected void Request_Remove(ICollection colRequest)
    {
        lock (this.m_objLock)
        {
            CheckDisposed();
            Request_RemoveRange(colRequest);
        }
    }
    /// <summary>
    /// Count.
    /// </summary>
    protected int Request_Count()
    {
        lock (this.m_objLock)
        {
            CheckDisposed();
            if (m_alRequests == null) return 0;
            return m_alRequests.Count;
        }
    }
    /// <summary>
    /// Clear.
    /// </summary>
    protected void Request_Clear()
    {
        lock (this.m_objLock)
        {
            CheckDisposed();
            if (m_alRequests == null) return;
            m_alRequests.Clear();
        }
    }
    /// <summary>
    /// Wait for the given time for a requet to come.
    /// </summary>
    private bool Request_Wait(int nTimeOut)
    {
        bool bResult;

        lock (this.m_objLock)
        {
            // Returns false on timeout and true when pulsed by a push, wake or state change.
            bResult = Monitor.Wait(this.m_objLock, nTimeOut);
        }
        return bResult;
    }
    /// <summary>
    /// Remove Range.
    /// </summary>
    private void Request_RemoveRange(ICollection colRequest)
    {
        if (m_alRequests == null) return;
        // The collection is copied first so that removing from the queue cannot disturb
        // enumerating the argument, even when it is the queue itself.
        object[] arrRequest = new object[colRequest.Count];

        colRequest.CopyTo(arrRequest, 0);
        for (int nCounter = 0; nCounter < arrRequest.Length; nCounter++)
        {
            m_alRequests.Remove(arrRequest[nCounter]);
        }
    }
    /// <summary>
    /// Close the request queueing, clean up.
    /// </summary>
    private void Request_Close()
    {
        if (m_alRequests == null) return;
        m_alRequests.Clear();
        m_alRequests = null;
    }
    /// <summary>
    /// Threaded function : this is the main thread loop
    /// see : start, stop
    /// </summary>
    private void _ThreadMainLoop()
    {
        //  Begin
        int nTimeout;
        try
        {
            //  Set the state so that other know
            m_tcState.ThreadState = Status.Started;

            this.OnStarted();

            while (m_tcState.IsRunning())
            {
                // Parks the worker while a hold is required; Thread_Hold waits for the OnHold
                // state set here.
                if (m_tcState.TestRequiredState(Status.OnHold))
                {
                    //  The thread has to hold
                    m_tcState.ThreadState = Status.OnHold;
                    m_tcState.WaitForNotRequiredState(Status.OnHold);
                    m_tcState.ThreadState = Status.Started;
                }
                // A stop may be required while the worker is held or handling a request, so this
                // is checked both before and after the work.
                if (m_tcState.IsRunning() == false) break;	//  The thread has to stop

                nTimeout = DEFAULT_TIMEOUT;
                object objRequest = Request_Pop();
                if (objRequest != null)
                {
                    //  There is a request
                    try
                    {
                        // The handler's return value sets the pause; zero loops again at once,
                        // while after an exception the pause stays at DEFAULT_TIMEOUT.
                        nTimeout = OnRequest(objRequest);
                    }
                    catch (Exception expError)
                    {
                        OnError(objRequest, expError);
                    }
                }
                else
                {
                    //  There is no request
                    try
                    {
                        nTimeout = OnIdle();
                    }
                    catch (Exception expError)
                    {
                        this.OnError(expError);
                    }
                }
                if (m_tcState.IsRunning() == false) break;	//  The thread has to stop
                // A push or wake during this wait ends it early.
                if (nTimeout != 0)
                {
                    Request_Wait(nTimeout);
                }
            }
        }
        catch (ThreadAbortException)
        {
        }
        catch (Exception expError)
        {
            Trace.WriteLine(expError);
        }

        // Stopped is raised before the state turns Stopped, so a stopper waiting on the state
        // returns only after the handlers have run.
        OnStopped();

        lock (this.m_objLock)
        {
            // A stopper already timed out or a restarted worker may change state at the same time,
            // so the reset runs under the lock and only while this thread is still the worker.
            if (m_thrWorker == Thread.CurrentThread)
            {
                m_tcState.ThreadState = Status.Stopped;
                _ResetState();
            }
        }
    }
    /// <summary>
    /// Function used from `outside` to ensure the thread exist
    /// Must be called with the lock hold
    /// </summary>
    private bool _EnsureThread()
    {
        if (m_thrWorker != null) return true;
        return _StartThread();
    }
    /// <summary>
    /// Function used to start the thread
    /// Must be called with the lock hold
    /// </summary>
    private bool _StartThread()
    {
        bool bReturn;
        
        bReturn = true;
        // Asks any previous worker to stop and waits up to the timeout for it before a new thread
        // is created.
        m_tcState.RequiredState = Status.Stopped;
        m_tcState.WaitForSyncState(DEFAULT_TIMEOUT);
        try
        {
            m_thrWorker = new Thread(new ThreadStart(this._ThreadMainLoop));
            // Lower priority keeps background work from delaying other threads.
            m_thrWorker.Priority = ThreadPriority.BelowNormal;
            m_thrWorker.Name = GetType().Name;
            m_tcState.ThreadState = Status.Starting;
            this.OnStarting();

            m_tcState.RequiredState = Status.Started;

            m_thrWorker.Start();
            //	Ensure a correct start
            m_tcState.WaitForSyncState(DEFAULT_TIMEOUT);
        }
        catch (Exception expError)
        {
            Trace.WriteLine(expError);
            _ResetState();
            bReturn = false;
        }
        return bReturn;
    }
    /// <summary>
    /// Function used to stop the thread
    /// Must be called with the lock hold
    /// </summary>
    private void _StopThread()
    {
        Request_Close();
        if (m_thrWorker != null)
        {
            // The worker cannot wait for its own end; from inside the loop only a stop is
            // required, and the loop exits on its next check.
            if (m_thrWorker != Thread.CurrentThread)
            {
                //  Wait for the thread to really stop
                try
                {
                    m_tcState.RequiredState = Status.Stopped;
                    m_tcState.ThreadState = Status.Stopping;
                    this.OnStopping();
                    try
                    {
                        // Wakes a worker waiting in Request_Wait so that it sees the stop request
                        // at once and does not sleep out its timeout.
                        Monitor.PulseAll(this.m_objLock);		//  To force stopping the thread
                        Monitor.Exit(this.m_objLock);			//  Exit the monitor so that the thread can itself enter it and change his state
                        m_tcState.WaitForSyncState(DEFAULT_TIMEOUT);
                    }
                    finally
                    {
                        Monitor.Enter(this.m_objLock);
                    }
                }
                catch (Exception expError)
                {
                    Trace.WriteLine(expError);
                }
                // Runs even when the worker did not stop in time, so the object can always be
                // started again.
                _ResetState();
            }
            else
                m_tcState.RequiredState = Status.Stopping;
        }
    }
    /// <summary>
    /// Function used to reset internal function.
    /// </summary>
    private void _ResetState()
    {
        Request_Close();

        m_thrWorker = null;
        m_tcState.ThreadState = Status.Stopped;
        m_tcState.RequiredState = Status.Stopped;
        m_nHoldCount = 0;
    }
    #region Disposable Pattern

    public void Dispose()
    {
        lock (this.m_objLock) 
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    protected virtual void Dispose(bool bDisposing)
    {
        // Dispose may run more than once; the thread is stopped only the first time.
        if (!this.m_bDisposed)  //  Allow to call Dispose() more than once
        {
            if (bDisposing)
            {
                //  Free managed objects which implement IDisposable
                _StopThread();
            }
        }
        m_bDisposed = true;
    }

    protected bool Disposed
    {
        get { return m_bDisposed; }
    }

    protected void CheckDisposed()
    {
        if (m_bDisposed) throw new ObjectDisposedException(this.GetType().FullName);
    }

    /// <summary>
    /// The finalizer passes false, so a worker that is still running is left alone here.
    /// </summary>
    ~ThreadBackGround()
    {
        lock (this.m_objLock) 
        {
            Dispose(false);
        }
    }
    #endregion
    #region Event virtuals
    /// <summary>
    /// Handle a request that is poped by the thread.
    /// </summary>
    /// <returns>The time to wait before the next loop.</returns>
    protected virtual int OnRequest(Object objRequest)
    {
        //  Wait before return
        return 1000;
    }
    /// <summary>
    /// Handle the situation when there is nothing to do
    /// </summary>
    /// <returns>The time to wait before the next loop.</returns>
    protected virtual int OnIdle()
    {
        return 1000;
    }
    #endregion
}
}
