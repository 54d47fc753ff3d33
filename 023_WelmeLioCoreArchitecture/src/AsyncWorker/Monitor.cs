/*
 * Records one task's input, result, name, progress, message template, timestamps, error and
 * lifecycle state for callers watching it. TaskDispatch creates it with itself as host. The
 * executing task calls TaskStarted, then TaskComplete or TaskComplete(Exception), and Cancel
 * either asks the host to abandon or marks the monitor abandoned directly. Plain fields are read
 * and written under _syncLock, while the ActionState in _stStatus is changed outside that lock and
 * is what WaitCompleted blocks on. Every completion or abandon path clears the host reference.
 * MonitorEmpty is a do-nothing IMonitor whose Running value can come from a supplied function.
 */
using System;
using WelmeLio.Core.Architecture.Helper;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.Threading;

namespace WelmeLio.Core.Architecture.AsyncWorker
{
    public class Monitor<TParameter, TResult> : IMonitor<TParameter, TResult>
    {
        #region Fields

        /// <summary>
        /// Cleared on completion or abandonment, after which ResolveTracker returns null and Cancel
        /// marks abandonment itself instead of calling the task.
        /// </summary>
        private ITask _taskHost;

        private bool _bRunning;
        private DateTime? _dtStarted;
        private DateTime? _dtComplete;
        private DateTime? _dtLastChange;
        private Exception _expError;

        private readonly TParameter _parameterIn;
        private TResult _resultOut;
        private readonly object _syncLock = new object();

        private string _strName = string.Empty;
        private string _strMessageTemplate = string.Empty;

        private readonly ActionState _stStatus = new ActionState();
        /// <summary>
        /// -1 means not yet set, matching what MonitorEmpty reports for both position and size.
        /// </summary>
        private int _intTaskPosition = -1;
        private int _intTaskSize = -1;
        private readonly DateTime _dtCreated = DateTime.Now;

        #endregion

        #region Constructors

        internal Monitor(ITask taskHost, TParameter parameterIn)
        {
            _taskHost = taskHost;
            _parameterIn = parameterIn;
        }

        #endregion

        #region IDispose implementation

        public void Dispose()
        {
        }

        #endregion

        #region IMonitor Properties

        /// <summary>
        /// Exposes the same lock the getters use, so a caller can lock it to read several values
        /// consistently.
        /// </summary>
        public object SyncObject
        {
            get { return _syncLock; }
        }

        public bool Running
        {
            get { lock (_syncLock) return _bRunning; }
        }

        public TParameter Parameter
        {
            get { return _parameterIn; }
        }

        public TResult Result
        {
            get { lock (_syncLock) return _resultOut; }
            set { lock (_syncLock) _resultOut = value; }
        }

        #endregion

        #region IMonitor Methods

        /// <summary>
        /// Every Initialise overload also refreshes _dtLastChange, so watchers can see that the
        /// monitor was touched.
        /// </summary>
        public void Initialise(string strName, int intTaskSize)
        {
            lock (_syncLock)
            {
                _strName = strName;
                _intTaskSize = intTaskSize;
                _dtLastChange = DateTime.Now;
            }
        }

        public void Initialise(string strName)
        {
            lock (_syncLock)
            {
                _strName = strName;
                _dtLastChange = DateTime.Now;
            }
        }

        public void Initialise(int intTaskSize)
        {
            lock (_syncLock)
            {
                _intTaskSize = intTaskSize;
                _dtLastChange = DateTime.Now;
            }
        }

        public void SetMessageTemplate(string strMessage)
        {
            lock (_syncLock)
            {
                _strMessageTemplate = strMessage;
                _dtLastChange = DateTime.Now;
            }
        }

        public void UpdateProgress(int intTaskPosition)
        {
            lock (_syncLock)
            {
                _intTaskPosition = intTaskPosition;
                _dtLastChange = DateTime.Now;
            }
        }

        /// <summary>
        /// Because it routes through TaskComplete(Exception), only the first error passed is
        /// stored, and its message replaces the message template.
        /// </summary>
        public void UpdateError(Exception expError)
        {
            // Completing the task with an exception stored this way, will keep the status as running
            // and so will not cause the task to be released early, while still showing as Error
            // NOTES: throwning and handling an inner exception later will also result in the task showing as
            // complete, which is incorrect behaviour. Task should show as error.
            // A better safe way would be to rethrow and exception, but that will lead to console application
            // abnormal termination when Wait is not called and exception handled from the tracker.
            TaskComplete(expError);
        }

        public ITracker ResolveTracker()
        {
            // Yields null once the host has been cleared by completion or abandonment, or when the
            // host is not an ITaskDispatch.
            return (_taskHost as ITaskDispatch)?.Tracker;
        }

        #endregion

        #region Internal task control

        internal void TaskStarted()
        {
            // The status changes before the lock is taken, so a reader can briefly see Executing
            // while Running is still false.
            _stStatus.State = ActionState.Status.Executing;
            lock (_syncLock)
            {
                _dtLastChange = DateTime.Now;
                _dtStarted = _dtLastChange;
                _bRunning = true;
            }
        }

        internal void TaskAbandoned()
        {
            lock (_syncLock)
            {
                _bRunning = false;
                _taskHost = null;
                _dtLastChange = DateTime.Now;
            }
            
            _stStatus.SetStateElevate(ActionState.Status.Abandoned);
        }

        internal void TaskComplete()
        {
            lock (_syncLock)
            {
                _bRunning = false;
                _taskHost = null;
                _dtLastChange = DateTime.Now;
                // Only this overload stamps _dtComplete. The exception overload does not, so
                // Duration stays null for tasks finished that way.
                _dtComplete = _dtLastChange;
            }
            
            _stStatus.SetStateElevate(ActionState.Status.Complete);
        }

        internal void TaskComplete(Exception expError)
        {
            // Example: a first call with error A stores A and sets Error. A later call with B
            // keeps A. A call with null after A was stored requests Complete but still copies A's
            // message into the template.
            ActionState.Status state = ActionState.Status.Complete;
            lock (_syncLock)
            {
                if(expError != null)
                {
                    if (_expError == null)
                        _expError = expError;
                    state = ActionState.Status.Error;
                }

                if (_expError != null)
                {
                    _strMessageTemplate = _expError.Message;
                }
                
                _bRunning = false;
                _taskHost = null;
                _dtLastChange = DateTime.Now;
            }

            _stStatus.SetStateElevate(state);
        }

        #endregion

        #region Transitional status methods

        internal string Name
        {
            get { lock (_syncLock) return _strName; }
        }

        internal ActionState.Status Status
        {
            get { return _stStatus.State; }
        }

        public int TaskPosition
        {
            get { lock (_syncLock) return _intTaskPosition; }
        }

        public int TaskSize
        {
            get { lock (_syncLock) return _intTaskSize; }
        }

        internal int Age
        {
            get
            {
                lock (_syncLock)
                {
                    // Measured from construction, not from TaskStarted, so queue waiting time is
                    // included.
                    TimeSpan duration = DateTime.Now - _dtCreated;
                    return (int)duration.TotalMilliseconds;
                }
            }
        }

        internal int? Duration
        {
            get
            {
                lock (_syncLock)
                {
                    // Needs both stamps. Example: completed 1.25 s after starting gives 1250,
                    // while a task ended by abandonment or by the exception overload gives null.
                    if (_dtStarted.HasValue && _dtComplete.HasValue)
                    {
                        TimeSpan duration = _dtComplete.GetValueOrDefault() - _dtStarted.GetValueOrDefault();
                        return (int)duration.TotalMilliseconds;
                    }
                }
                return null;
            }
        }

        internal DateTime? LastChange
        {
            get
            {
                lock (_syncLock)
                    return _dtLastChange;
            }
        }

        internal Exception Error
        {
            get
            {
                lock (_syncLock)
                    return _expError;
            }
        }

        internal string GetStatusMessage()
        {
           lock (_syncLock)
               return MessageTemplateResolver.Resolve(_strMessageTemplate, this, "#Missing#");
        }

        internal void Cancel(bool fromTask)
        {
            ITask task = null;
            lock (_syncLock)
            {
                // The host is read under the lock but Abandon is called outside it, so the task's
                // abandon code never runs while this lock is held.
                task = _taskHost;
            }

            // For TaskCallback, Cancel(false) calls its Abandon, which calls Cancel(true) and so
            // reaches TaskAbandoned. Once the host is cleared, either call marks the monitor
            // abandoned directly.
            if (!fromTask && task != null)
                task.Abandon();
            else
                TaskAbandoned();
        }

        internal bool WaitCompleted(int intTimeout)
        {
            // Any state after Executing ends the wait: Complete, Abandoned, Error and also
            // Pending, Refresh, BufferComplete and Canceled.
            return _stStatus.WaitForTest(state => state > ActionState.Status.Executing, intTimeout);
        }

        internal bool IsActive()
        {
            // True only for Queued, Preparing and Executing.
            return _stStatus.TestState(state => state < ActionState.Status.Complete);
        }

        internal bool IsCancelled()
        {
            return _stStatus.TestState(state => state == ActionState.Status.Abandoned);
        }

        /// <summary>
        /// Uses the same test as WaitCompleted but returns at once instead of blocking.
        /// </summary>
        internal bool IsCompleted()
        {
            return _stStatus.TestState(state => state > ActionState.Status.Executing);
        }

        /// <summary>
        /// Only Complete passes, unlike ActionState.IsSucessful, which also accepts Abandoned.
        /// </summary>
        internal bool IsSucessful()
        {
            return _stStatus.TestState(ActionState.Status.Complete);
        }

        #endregion
    }

    public class MonitorEmpty : IMonitor
    {
        private readonly Func<bool> _funcRunning;

        public MonitorEmpty()
        {
            _funcRunning = null;
        }

        public MonitorEmpty(Func<bool> funcRunning)
        {
            _funcRunning = funcRunning;
        }

        bool IMonitor.Running
        {
            get
            {
                // With no function supplied, the monitor always reports itself as running.
                if (_funcRunning == null)
                    return true;
                return _funcRunning();
            }
        }

        int IMonitor.TaskPosition
        {
            get { return -1; }
        }

        int IMonitor.TaskSize
        {
            get { return -1; }
        }

        void IMonitor.Initialise(string strName, int intTaskSize)
        {
        }

        void IMonitor.Initialise(string strName)
        {
        }

        void IMonitor.Initialise(int intTaskSize)
        {
        }

        void IMonitor.SetMessageTemplate(string strMessage)
        {
        }

        void IMonitor.UpdateProgress(int intTaskPosition)
        {
        }

        void IMonitor.UpdateError(Exception expError)
        {
        }
    }
}
