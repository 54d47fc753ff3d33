/*
 * Tracks the notifications a window shows: live messages and task trackers in two observable
 * collections, plus a separate recent-message history. Callers run the purge methods from time to
 * time. Each purge walks its collection in place and drops the entries that match its rule.
 * HaveTasks and ShowNotifications are worked out from the current counts on every read.
 * NotificationHistory raises a HaveMessages change on every collection-change hook before passing
 * the event on, and PargeExtra trims it back to its cap.
 */
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Common;
using WelmeLio.Core.MVVM.ViewModel;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace DataStream.WPFGUI.WindowView.Main.Notification.Model
{
    public class NotificationCollection : NotificationObject
    {
        private readonly ObservableCollection<NotificationMessage> _messageCollection = new ObservableCollection<NotificationMessage>();
        private readonly ObservableCollection<NotificationTracker> _trackerCollection = new ObservableCollection<NotificationTracker>();

        internal NotificationCollection()
        { }

        public ObservableCollection<NotificationMessage> Messages => _messageCollection;
        public ObservableCollection<NotificationTracker> Trackers => _trackerCollection;

        /// <summary>
        /// True exactly when at least one tracker is present.
        /// </summary>
        public bool HaveTasks
        {
            get
            {
                if (_trackerCollection.Count > 0)
                {
                    return true;
                }

                return false;
            }
        }
        /// <summary>
        /// True when either collection holds anything, so a pending task alone is enough to show
        /// the panel even with no messages.
        /// </summary>
        public bool ShowNotifications
        {
            get
            {
                if (_trackerCollection.Count > 0)
                {
                    return true;
                }


                if (_messageCollection.Count > 0)
                {
                    return true;
                }

                return false;
            }
        }


        /// <summary>
        /// Each message decides for itself from the two ages whether it is old. The index moves on
        /// only when an item is kept, because RemoveAt shifts the next item into slot y. For
        /// example, removing index 2 of 5 moves the old index 3 to 2, and that item is checked
        /// next.
        /// </summary>
        public void PurgeOldMessages(int normalAge, int warningAge)
        {
            int y = 0;

            while (y < _messageCollection.Count)
            {
                if (_messageCollection[y].ShouldPurge(normalAge, warningAge))
                {
                    _messageCollection.RemoveAt(y);
                }
                else
                {
                    y++;
                }
            }
        }


        /// <summary>
        /// Removes every message whose tag equals uniqueTag, using the case-sensitive ordinal
        /// comparison of string.Equals. A null or empty tag removes nothing.
        /// </summary>
        public void RemoveMessageTags(string uniqueTag)
        {
            if (string.IsNullOrEmpty(uniqueTag))
            {
                return;
            }

            int y = 0;

            while (y < _messageCollection.Count)
            {
                if (string.Equals(_messageCollection[y].UniqueTag, uniqueTag))
                {
                    _messageCollection.RemoveAt(y);
                }
                else
                {
                    y++;
                }
            }
        }

        /// <summary>
        /// A tracker is removed when it is cancelled, or when it is completed and either successful
        /// or older than intOldAge. So a completed, unsuccessful tracker stays until its Age passes
        /// intOldAge, and a tracker still running always stays. Each survivor gets CheckChanged, so
        /// every purge pass also refreshes the kept entries.
        /// </summary>
        public void PurgeOldTasks(int intOldAge)
        {
            int y = 0;

            while (y < _trackerCollection.Count)
            {
                ITracker tracker = _trackerCollection[y].Tracker;

                if (tracker.IsCancelled() || (tracker.IsCompleted() && (tracker.IsSucessful() || tracker.Age > intOldAge)))
                {
                    _trackerCollection.RemoveAt(y);
                }
                else
                {
                    _trackerCollection[y].CheckChanged();
                    y++;
                }
            }
        }

    }

    /// <summary>
    /// A bounded list of past messages whose HaveMessages flag follows every change made through
    /// the collection-change hooks.
    /// </summary>
    public class NotificationHistory : BoundCollection<NotificationMessage>
    {
        /// <summary>
        /// The cap PargeExtra trims to; adding items does not enforce it by itself.
        /// </summary>
        private readonly int _maxCapacity = 20;

        internal NotificationHistory(): base()
        {}

        public bool HaveMessages
        {
            get
            {
                if (this.Count > 0)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Removes from the end, so the items at the lowest indices are kept. For example, 23 items
        /// lose the last three and leave indices 0 to 19.
        /// </summary>
        public void PargeExtra()
        {
            while (this.Count > _maxCapacity)
            {
                this.RemoveAt(this.Count - 1);
            }
        }

        /// <summary>
        /// Each overload raises HaveMessages first and then the base collection notification, so
        /// any change of any kind re-evaluates the flag.
        /// </summary>
        protected override void OnCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedAction changeAction)
        {
            RaisePropertyChanged("HaveMessages");
            base.OnCollectionChanged(changeAction);
        }

        protected override void OnCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedAction changeAction, NotificationMessage value, int intIndex)
        {
            RaisePropertyChanged("HaveMessages");
            base.OnCollectionChanged(changeAction, value, intIndex);
        }

        protected override void OnCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedAction changeAction, NotificationMessage value, NotificationMessage oldValue, int intIndex)
        {
            RaisePropertyChanged("HaveMessages");
            base.OnCollectionChanged(changeAction, value, oldValue, intIndex);
        }

        protected override void OnCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedAction changeAction, NotificationMessage value, int intIndex, int oldIndex)
        {
            RaisePropertyChanged("HaveMessages");
            base.OnCollectionChanged(changeAction, value, intIndex, oldIndex);
        }
    }
}
