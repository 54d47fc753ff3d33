/*
 * Wraps an ITracker for binding, reading its status, message and progress live from the wrapped
 * tracker. A caller polls CheckChanged. When the tracker's LastChange differs from the last value
 * seen, it raises change notifications for all five bound properties, so the view re-reads them.
 */
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Common;
using System;

namespace DataStream.WPFGUI.WindowView.Main.Notification.Model
{
    public class NotificationTracker : NotificationObject
    {
        private readonly ITracker _trackerWrapped;
        /// <summary>
        /// Taken from the tracker at construction, so CheckChanged returns true only after the
        /// tracker changes again.
        /// </summary>
        private DateTime? _dtLastChange;
        #region Initialization

        internal NotificationTracker(ITracker tModel)
        {
            _trackerWrapped = tModel;
            _dtLastChange = _trackerWrapped.LastChange;
        }

        #endregion
        #region Public Properties

        public ITracker Tracker => _trackerWrapped;
        public ActionState.Status Status => _trackerWrapped.Status;
        public string Message => _trackerWrapped.GetStatusMessage();
        public int TaskPosition => ProgressVisible ? _trackerWrapped.TaskPosition : 0;
        public int TaskSize => ProgressVisible ? _trackerWrapped.TaskSize : 0;
        /// <summary>
        /// Needs an active tracker, a positive TaskSize and a position no larger than the size.
        /// With size 10 and position 12 it is false, and TaskPosition and TaskSize then both report
        /// 0.
        /// </summary>
        public bool ProgressVisible => _trackerWrapped.IsActive() && _trackerWrapped.TaskSize > 0 && _trackerWrapped.TaskPosition <= _trackerWrapped.TaskSize;

        #endregion

        #region Helper Methods
        /// <summary>
        /// Returns true and raises the notifications when LastChange has moved; otherwise it
        /// returns false and raises nothing.
        /// </summary>
        internal bool CheckChanged()
        {
            if (_dtLastChange != _trackerWrapped.LastChange)
            {
                _dtLastChange = _trackerWrapped.LastChange;
                RaisePropertyChanged("Status");
                RaisePropertyChanged("Message");
                RaisePropertyChanged("ProgressVisible");
                RaisePropertyChanged("TaskPosition");
                RaisePropertyChanged("TaskSize");
                return true;
            }
            return false;
        }

        #endregion
    }
}
