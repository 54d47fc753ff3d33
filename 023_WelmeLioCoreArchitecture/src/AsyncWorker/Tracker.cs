/*
 * Read-only consumer view over a Monitor. Every property and status check forwards to the wrapped
 * monitor, so the tracker keeps no task state of its own beyond the caller-set Tag. Both the typed
 * and the untyped Result throw the monitor's recorded exception instead of returning a value.
 * WaitComplete throws it before waiting, so whoever reads a failed task gets its error. Cancel
 * asks the monitor to cancel, passing false.
 */
using System;
using WelmeLio.Core.Architecture.Interface;

namespace WelmeLio.Core.Architecture.AsyncWorker
{
    public class Tracker<TParameter, TResult> : ITracker<TResult>
    {
        private readonly Monitor<TParameter, TResult> _monitorTrack;
        public Object _objTag;

        #region Errors

        #region Constructors
        internal Tracker(Monitor<TParameter, TResult> trackerExecute)
        {
            _monitorTrack = trackerExecute;
        }
        #endregion

        public void Dispose()
        {
            //No disposable items for an inline delegate
        }

        #endregion

        #region Properties && Delegates

        public TResult Result
        {
            get
            {
                if (_monitorTrack.Error != null)
                    throw _monitorTrack.Error;
                return _monitorTrack.Result;
            }
        }
        /// <summary>
        /// Explicit ITracker implementation, so untyped callers get the same error check; the typed
        /// result is returned as object.
        /// </summary>
        object ITracker.Result
        {
            get
            {
                if (_monitorTrack.Error != null)
                    throw _monitorTrack.Error;
                return _monitorTrack.Result;
            }
        }

        public string Name { get { return _monitorTrack.Name; } }
        public ActionState.Status Status { get { return _monitorTrack.Status; } }
        public int TaskPosition { get { return _monitorTrack.TaskPosition; } }
        public int TaskSize { get { return _monitorTrack.TaskSize; } }
        public int Age { get { return _monitorTrack.Age; } }
        public int? Duration { get { return _monitorTrack.Duration; } }
        public DateTime? LastChange { get { return _monitorTrack.LastChange; } }

        /// <summary>
        /// Caller-owned value: the tracker only stores it and never uses it itself.
        /// </summary>
        public Object Tag
        {
            get
            {
                return _objTag;
            }
            set
            {
                _objTag = value;
            }
        }

        #endregion

        #region Operations
        public string GetStatusMessage()
        {
            return _monitorTrack.GetStatusMessage();
        }
        public void Cancel()
        {
            _monitorTrack.Cancel(false);
        }

        /// <summary>
        /// Returns the monitor's WaitCompleted outcome for the given timeout. An error already
        /// recorded is thrown at once rather than waited on.
        /// </summary>
        public bool WaitComplete(int intTimeOut)
        {
            //Force error thows prior to wait
            if (_monitorTrack.Error != null)
                throw _monitorTrack.Error;

            return _monitorTrack.WaitCompleted(intTimeOut);
        }

        public bool IsActive()
        {
            return _monitorTrack.IsActive();
        }

        public bool IsCancelled()
        {
            return _monitorTrack.IsCancelled();
        }

        public bool IsCompleted()
        {
            return _monitorTrack.IsCompleted();
        }

        public bool IsSucessful()
        {
            return _monitorTrack.IsSucessful();
        }
        #endregion
    }
}
