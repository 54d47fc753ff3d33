/*
 * Tracks one fetch task for its caller, with state that the task writes and any thread reads under
 * _syncLock. The task calls _UpdateState on each status change, and the first call also stamps the
 * start time. It posts messages through UpdateMessage, may call _Abandon, and finishes with
 * _Complete. _Complete stores the result and sets a manual reset event, which releases
 * WaitComplete. Cancel only forwards to the task's Abandon; the tracker's own state changes only
 * when the task calls back.
 */
using System;
using System.Threading;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.WEBEngine.Interfaces;
using WelmeLio.Core.WEBEngine.InternetFetch.Interfaces;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Shared;

namespace WelmeLio.Core.WEBEngine.Versions.InternetFetch.Shared
{
    /// <summary>
    /// The caller's view of one fetch task; the task reports its state, messages and result to it.
    /// </summary>
    public class Tracker : ITracker<ResultBase>, ISiteFetchTaskMonitor
    {
        /// <summary>
        /// Guards every mutable field except _objTag, which Tag reads and writes without the lock.
        /// </summary>
        private readonly object _syncLock = new object();
        private readonly ISiteFetchTaskTrack _task;
        /// <summary>
        /// Manual reset, so once set it stays set: every current waiter and any later WaitComplete
        /// returns at once.
        /// </summary>
        private readonly ManualResetEvent _eventComplete = new ManualResetEvent(false);
        private readonly DateTime _dtCreated = DateTime.Now;
        private DateTime? _dtStarted;
        private DateTime? _dtComplete;
        private DateTime? _dtLastChange;
        /// <summary>
        /// Stays Queued until the first _UpdateState.
        /// </summary>
        private ActionState.Status _status = ActionState.Status.Queued;
        private string _strMessage = string.Empty;
        private ResultBase _tResult;
        private bool _bCancelled;
        private object _objTag;

        internal Tracker(ISiteFetchTaskTrack task)
        {
            _task = task;
        }

        public string Name
        {
            get { return _task.TaskUrl; }
        }

        public ActionState.Status Status
        {
            get { lock (_syncLock) { return _status; } }
        }

        /// <summary>
        /// A fetch is one step: position 1 of 1 once it has completed.
        /// </summary>
        public int TaskPosition
        {
            get { return IsCompleted() ? 1 : 0; }
        }

        public int TaskSize
        {
            get { return 1; }
        }

        public int Age
        {
            // Counts from construction, not from the start of the task, so it includes time spent
            // queued.
            get { return (int)(DateTime.Now - _dtCreated).TotalMilliseconds; }
        }

        public int? Duration
        {
            get
            {
                lock (_syncLock)
                {
                    // For example, start 10:00:00.250 and completion 10:00:01.000 give 750; it
                    // stays null until both times exist.
                    if (_dtStarted.HasValue && _dtComplete.HasValue)
                        return (int)(_dtComplete.Value - _dtStarted.Value).TotalMilliseconds;
                    return null;
                }
            }
        }

        public DateTime? LastChange
        {
            get { lock (_syncLock) { return _dtLastChange; } }
        }

        public object Tag
        {
            get { return _objTag; }
            set { _objTag = value; }
        }

        public ResultBase Result
        {
            get { lock (_syncLock) { return _tResult; } }
        }

        object ITracker.Result
        {
            get { return Result; }
        }

        public string GetStatusMessage()
        {
            lock (_syncLock)
            {
                return _strMessage;
            }
        }

        public void Cancel()
        {
            // Status and IsCancelled stay unchanged here until the task calls _Abandon.
            _task.Abandon();
        }

        public bool WaitComplete(int intTimeOut)
        {
            // -1 waits forever; returns true only after _Complete has set the event.
            return _eventComplete.WaitOne(intTimeOut);
        }

        public bool IsActive()
        {
            var status = Status;
            // Status is read once so both comparisons see the same value.
            return status == ActionState.Status.Preparing || status == ActionState.Status.Executing;
        }

        public bool IsCancelled()
        {
            lock (_syncLock)
            {
                return _bCancelled;
            }
        }

        public bool IsCompleted()
        {
            lock (_syncLock)
            {
                // Any _Complete call counts, so an abandoned or failed task is completed too;
                // IsSucessful is the stricter check.
                return _dtComplete.HasValue;
            }
        }

        public bool IsSucessful()
        {
            // Error, Abandoned and every unfinished state count as unsuccessful.
            return Status == ActionState.Status.Complete;
        }

        public void Dispose()
        {
            // After Close, WaitComplete and the Set in _Complete throw ObjectDisposedException.
            _eventComplete.Close();
        }

        void ISiteFetchTaskMonitor.UpdateMessage(string strMessage)
        {
            lock (_syncLock)
            {
                _strMessage = strMessage;
                _dtLastChange = DateTime.Now;
            }
        }

        internal void _UpdateState(ActionState.Status statusNew)
        {
            lock (_syncLock)
            {
                _status = statusNew;
                _dtLastChange = DateTime.Now;

                // Only the first state change stamps the start.
                if (!_dtStarted.HasValue) _dtStarted = _dtLastChange;
            }
        }

        internal void _Abandon()
        {
            lock (_syncLock)
            {
                // The flag makes a later _Complete keep Abandoned instead of overwriting the
                // status.
                _bCancelled = true;
                _status = ActionState.Status.Abandoned;
                _dtLastChange = DateTime.Now;
            }
        }

        /// <summary>
        /// An abandoned task stays Abandoned; otherwise an error result marks an Error.
        /// </summary>
        internal void _Complete(ResultBase tResult)
        {
            lock (_syncLock)
            {
                _tResult = tResult;

                // A ResultError becomes Error; any other result becomes Complete.
                if (!_bCancelled)
                    _status = (tResult is ResultError) ? ActionState.Status.Error : ActionState.Status.Complete;

                _dtComplete = DateTime.Now;
                _dtLastChange = _dtComplete;
            }

            // Set after the lock is released and all fields are written, so a woken waiter reads
            // the final result and status.
            _eventComplete.Set();
        }
    }
}
