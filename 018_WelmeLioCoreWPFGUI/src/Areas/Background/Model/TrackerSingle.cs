/*
 * Adapts one ITracker for binding by exposing its status, message, progress and the tracker
 * itself. CheckChanged is meant to be polled: when the tracker's LastChange differs from the value
 * cached at construction or at the last change, it refreshes the cache, raises notifications for
 * all five derived properties and returns true.
 */
using System;
using static WelmeLio.Core.Architecture.AsyncWorker.ActionState;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Common;

namespace WelmeLio.Core.WPFGUI.Areas.Background.Model
{
    public class TrackerSingle : NotificationObject
    {
        private readonly ITracker _trackerWrapped;
        private DateTime? _dtLastChange;

        internal TrackerSingle(ITracker tModel)
        {
            _trackerWrapped = tModel;
            _dtLastChange = _trackerWrapped.LastChange;
        }

        public ITracker Tracker => _trackerWrapped;

        public Status Status => _trackerWrapped.Status;

        public string Message => _trackerWrapped.GetStatusMessage();

        public int TaskPosition => ProgressVisible ? _trackerWrapped.TaskPosition : 0;

        public int TaskSize => ProgressVisible ? _trackerWrapped.TaskSize : 0;

        public bool ProgressVisible => _trackerWrapped.TaskSize > 0 && _trackerWrapped.TaskPosition <= _trackerWrapped.TaskSize;

        internal bool CheckChanged()
        {
            // This is a nullable comparison, so a null LastChange equals a null cache, and no
            // notifications are raised while both stay null.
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
    }
}
