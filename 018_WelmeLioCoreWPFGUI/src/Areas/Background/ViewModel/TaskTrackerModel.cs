using System;
using System.Windows.Threading;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.MVVM.EntityRelationship.Implimentation;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.WPFGUI.Areas.Background.Model;

namespace WelmeLio.Core.WPFGUI.Areas.Background.ViewModel
{
    /// <summary>
    /// Class to represent the view's model.
    /// </summary>
    public class TaskTrackerModel : BaseViewModel
    {
        private readonly DispatcherTimer _timerUpdate = new DispatcherTimer();

        private ITracker _tracker;

        private TrackerSingle _taskTracker;

        private RelayCommand _rcCancel;

        /// <inheritdoc />
        public TaskTrackerModel()
        {
            // Tick is attached once here, then detached and attached again on each tracker change.
            _timerUpdate.Tick += _timerUpdate_Tick;
            // Polls ten times a second, faster than the list view.
            _timerUpdate.Interval = TimeSpan.FromMilliseconds(100);
            _timerUpdate.IsEnabled = false;
        }

        /// <inheritdoc />
        protected void DisposeObject(bool bDisposing)
        {
            if (bDisposing)
            {
                _timerUpdate.Tick -= _timerUpdate_Tick;
            }
        }

        /// <summary>
        /// References one or more trackers monitoring task progression.
        /// </summary>
        public ITracker Tracker
        {
            get => _tracker;
            set
            {
                if (!Equals(_tracker, value))
                {
                    // When replacing the collection we need to invalidate our subscription to the old one.
                    if (_tracker != null)
                    {
                        // Stop and detach before switching trackers so the old wrapper is no
                        // longer polled.
                        _timerUpdate.IsEnabled = false;
                        _timerUpdate.Tick -= _timerUpdate_Tick;
                    }

                    // Assign the new collection.
                    _tracker = value;
                    // The wrapper is rebuilt for every new tracker and is null when the tracker is
                    // cleared.
                    _taskTracker = _tracker != null ? new TrackerSingle(_tracker) : null;

                    // If the collection is good, configure it.
                    if (_tracker != null)
                    {
                        _timerUpdate.Tick += _timerUpdate_Tick;
                        _timerUpdate.IsEnabled = true;
                    }

                    // TaskTracker and IsActive are derived values, so both are raised by name.
                    RaisePropertyChanged("TaskTracker");
                    RaisePropertyChanged("IsActive");
                }
            }
        }

        /// <summary>
        /// References the tracker collection wrapped into view models.
        /// </summary>
        public TrackerSingle TaskTracker => _taskTracker;

        /// <summary>
        /// Determines if the task is still active.
        /// </summary>
        public bool IsActive
        {
            get
            {
                if (_taskTracker == null) return false;

                // A completed tracker counts as inactive, which also disables cancel.
                if (_taskTracker.Tracker.IsCompleted()) return false;

                return true;
            }
        }

        /// <summary>
        /// Allows canceling a queued or running task.
        /// </summary>
        public RelayCommand CommandCancel => _rcCancel ?? (_rcCancel
            = new RelayCommand(ActionCancel, ActionCanCancel));

        /// <summary>
        /// Cancels the currently selected trackers.
        /// </summary>
        /// <param name="objParams"></param>
        private void ActionCancel(object objParams)
        {
            // Does nothing when no tracker is set.
            _taskTracker?.Tracker.Cancel();
        }

        /// <summary>
        /// Determines if any of the selected trackers can be cancelled.
        /// </summary>
        /// <param name="objParams">Not used.</param>
        /// <returns></returns>
        private bool ActionCanCancel(object objParams)
        {
            return IsActive;
        }

        private void _timerUpdate_Tick(object sender, EventArgs e)
        {
            // Relies on the timer only running while a tracker is set.
            _taskTracker.CheckChanged();

            if (_timerUpdate.IsEnabled)
            {
                // Stops polling once the task completes, then raises one last update so the view
                // shows its final state.
                _timerUpdate.IsEnabled = IsActive;

                if (!_timerUpdate.IsEnabled)
                {
                    RaisePropertyChanged("TaskTracker");
                    RaisePropertyChanged("IsActive");
                }
            }
        }
    }
}
