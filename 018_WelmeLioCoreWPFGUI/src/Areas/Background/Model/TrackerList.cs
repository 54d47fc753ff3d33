/*
 * Wraps an ITracker as a selectable list item and exposes its status, message and progress for
 * binding. A poller calls CheckChanged, which compares the tracker's LastChange with a cached copy
 * and raises notifications for every exposed property when they differ.
 */
using static WelmeLio.Core.Architecture.AsyncWorker.ActionState;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using System;

namespace WelmeLio.Core.WPFGUI.Areas.Background.Model
{
    /// <summary>
    /// Class to add UI specific properties to a progress tracker.
    /// </summary>
    public class TrackerList : ItemSelect<ITracker>
    {
        private DateTime? _dtLastChange;

        internal TrackerList(ITracker tModel) : base(tModel)
        {
            _dtLastChange = Model.LastChange;
        }

        public Status Status => Model.Status;

        public string Message => Model.GetStatusMessage();

        public int TaskPosition => ProgressVisible ? Model.TaskPosition : 0;

        public int TaskSize => ProgressVisible ? Model.TaskSize : 0;

        /// <summary>
        /// Progress shows only when the size is positive and the position is not past it. For
        /// example, position 12 of size 10 hides it, and TaskPosition and TaskSize then both read
        /// 0.
        /// </summary>
        public bool ProgressVisible => Model.TaskSize > 0 && Model.TaskPosition <= Model.TaskSize;

        internal bool CheckChanged()
        {
            if (_dtLastChange != Model.LastChange)
            {
                _dtLastChange = Model.LastChange;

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
