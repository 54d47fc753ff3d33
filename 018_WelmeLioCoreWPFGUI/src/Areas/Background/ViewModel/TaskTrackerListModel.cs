/*
 * Mirrors a SyncableIndexed<ITracker> into an ObservableCollection of TrackerList wrappers,
 * keeping indexes aligned by applying each Added or Removed event at its index and rebuilding on
 * Changed. A 250 ms DispatcherTimer polls each wrapper's CheckChanged so progress reaches the
 * view; it runs only while a collection is attached and wrappers exist. The cancel command acts on
 * the selected wrappers.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Threading;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Collections.Events;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Collections.List.Indexed;
using WelmeLio.Core.MVVM.EntityRelationship.Implimentation;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.WPFGUI.Areas.Background.Model;

namespace WelmeLio.Core.WPFGUI.Areas.Background.ViewModel
{
    /// <summary>
    /// Class to represent the view's model.
    /// </summary>
    public class TaskTrackerListModel : BaseViewModel
    {
        /// <summary>
        /// Position i here wraps the source item at position i, which the Added and Removed
        /// handlers rely on.
        /// </summary>
        private readonly ObservableCollection<TrackerList> _viewTracker = new ObservableCollection<TrackerList>();
        private SyncableIndexed<ITracker> _trackerCollection;
        private RelayCommand _rcCancel;

        private readonly DispatcherTimer _timerUpdate = new DispatcherTimer();

        /// <inheritdoc />
        public TaskTrackerListModel()
        {
            // The timer starts disabled, and the TrackerCollection setter enables it once a
            // collection is attached.
            _timerUpdate.Interval = TimeSpan.FromMilliseconds(250);
            _timerUpdate.IsEnabled = false;
        }

        /// <inheritdoc />
        protected void DisposeObject(bool bDisposing)
        {
            // Nothing to dispose.
        }

        /// <summary>
        /// References one or more trackers monitoring task progression.
        /// </summary>
        public SyncableIndexed<ITracker> TrackerCollection
        {
            get => _trackerCollection;
            set
            {
                // Assigning an equal value does nothing, so the handlers are not attached twice
                // and the view is not rebuilt.
                if (!Equals(_trackerCollection, value))
                {
                    // When replacing the collection we need to invalidate our subscription to the old one.
                    if (_trackerCollection != null)
                    {
                        // Unsubscribing before the replacement stops events from the old
                        // collection from editing wrappers built for the new one.
                        _trackerCollection.CollectionChanged -= _trackerCollection_CollectionChanged;
                        _timerUpdate.IsEnabled = false;
                        _timerUpdate.Tick -= _timerUpdate_Tick;
                    }

                    // Assign the new collection.
                    _trackerCollection = value;

                    // If the collection is good, configure it.
                    if (_trackerCollection != null)
                    {
                        // Tick is removed whenever a collection is detached, so re-adding it here
                        // leaves exactly one handler attached.
                        _timerUpdate.Tick += _timerUpdate_Tick;
                        _timerUpdate.IsEnabled = true;

                        // Update whenever the collection changes.
                        _trackerCollection.CollectionChanged += _trackerCollection_CollectionChanged;
                    }

                    // Load all tasks.
                    LoadTasks();
                }
            }
        }

        /// <summary>
        /// References the tracker collection wrapped into view models.
        /// </summary>
        public ObservableCollection<TrackerList> TrackerViewCollection
        {
            get
            {
                return _viewTracker;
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
            // Cancel is called on each selected wrapper's tracker, whatever that tracker's current
            // state is.
            foreach (var tracker in _viewTracker.Where(t => t.IsSelected))
            {
                tracker.Model.Cancel();
            }
        }

        /// <summary>
        /// Determines if any of the selected trackers can be cancelled.
        /// </summary>
        /// <param name="objParams">Not used.</param>
        /// <returns></returns>
        private bool ActionCanCancel(object objParams)
        {
            if (_viewTracker == null) return false;

            // Returns true when at least one wrapper is selected; the trackers' states are not
            // checked.
            return _viewTracker.Any(t => t.IsSelected);
        }

        private void _trackerCollection_CollectionChanged(
            IObservableCollectionIndexed<ITracker> sender,
            CollectionChangeEventIndexedEventArgs<ITracker> args)
        {
            switch (args.ChangeAction)
            {
                case Collections.Constant.CollectionChangeAction.Added:
                    {
                        // The item is read from the sender at the event index and inserted at that
                        // same position. For example, an add at index 2 of three items becomes
                        // view index 2.
                        var item = sender[args.Index];

                        _viewTracker.Insert(
                            args.Index,
                            new TrackerList(item));
                    }
                    break;

                case Collections.Constant.CollectionChangeAction.Removed:
                    _viewTracker.RemoveAt(args.Index);
                    break;

                case Collections.Constant.CollectionChangeAction.Changed:
                    // A Changed event carries no single position to patch, so the whole view is
                    // rebuilt from the source.
                    LoadTasks();
                    break;
            }

            // After any change, polling runs only if wrappers remain, and it stops when the view
            // is empty.
            _timerUpdate.IsEnabled =  _viewTracker.Count > 0;
        }

        private void _timerUpdate_Tick(object sender, EventArgs e)
        {
            if (_viewTracker.Count > 0)
            {
                foreach (var model in _viewTracker)
                {
                    model.CheckChanged();
                }
            }
            else
            {
                // With no wrappers, the timer switches itself off until a collection event or a
                // new collection turns it back on.
                _timerUpdate.IsEnabled = false;
            }
        }

        private void LoadTasks()
        {
            // Clearing first makes this a full rebuild; the old wrappers and their selection state
            // are discarded.
            _viewTracker.Clear();

            if (_trackerCollection != null)
            {
                foreach (var tracker in _trackerCollection)
                {
                    _viewTracker.Add(new TrackerList(tracker));
                }
            }
        }
    }
}
