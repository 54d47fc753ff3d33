/*
 * Holds pending notification messages and the wrapped task trackers as two observable lists,
 * answers whether either has content, and prunes both when callers ask. PurgeOldMessages removes
 * messages that ShouldPurge marks as aged out, RemoveMessageTags removes messages by tag, and
 * PurgeOldTasks removes finished trackers while asking the remaining ones to raise change
 * notifications. HaveTasks and ShowNotifications are worked out on each read, and no change
 * notification for them is raised in this class.
 */
using System.Collections.ObjectModel;

using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Common;

namespace DataTools.WPFGUI.WindowView.Main.Notification.Model
{
	public class NotificationCollection : NotificationObject
	{
		#region Variable

		private readonly ObservableCollection<NotificationMessage> _messageCollection = new ObservableCollection<NotificationMessage>();
		private readonly ObservableCollection<NotificationTracker> _trackerCollection = new ObservableCollection<NotificationTracker>();

		#endregion //Variable

		#region Constructor
		internal NotificationCollection()
		{
		}
		#endregion //Constructor

		#region Properties

		public ObservableCollection<NotificationMessage> Messages
		{ get { return _messageCollection; } }

		public ObservableCollection<NotificationTracker> Trackers
		{ get { return _trackerCollection; } }

		public bool HaveTasks
		{
			get
			{
				if (_trackerCollection.Count > 0) { return true; }
				return false;
			}
		}

		public bool ShowNotifications
		{
			get
			{
				if (_trackerCollection.Count > 0) { return true; }
				if (_messageCollection.Count > 0) { return true; }
				return false;
			}
		}
		#endregion //Properties

		public void PurgeOldMessages(int normalAge, int warningAge)
		{
			// The index advances only when nothing is removed, because RemoveAt shifts the next
			// item into the current slot. Removing index 2 of 5 items leaves the old index 3 at
			// index 2, and that item is checked next.
			int intIndex = 0;
			while (intIndex < _messageCollection.Count)
			{
				// ShouldPurge also sets the message's IsVisible to false when it has aged out.
				if (_messageCollection[intIndex].ShouldPurge(normalAge, warningAge))
				{
					_messageCollection.RemoveAt(intIndex);
				}
				else
				{
					intIndex++;
				}
			}
		}

		public void RemoveMessageTags(string uniqueTag)
		{
			// A null or empty tag removes nothing, so messages built without a tag are never
			// removed by this method.
			if (string.IsNullOrEmpty(uniqueTag)) { return; }

			int intIndex = 0;
			while (intIndex < _messageCollection.Count)
			{
				if (string.Equals(_messageCollection[intIndex].UniqueTag, uniqueTag))
				{
					_messageCollection.RemoveAt(intIndex);
				}
				else
				{
					intIndex++;
				}
			}
		}

		public void PurgeOldTasks(int intOldAge)
		{
			int intIndex = 0;
			while (intIndex < _trackerCollection.Count)
			{
				ITracker tTracker = _trackerCollection[intIndex].Tracker;
				// && binds tighter than ||, so a tracker is removed when it is cancelled, or when
				// it is completed and either succeeded or is older than intOldAge. A completed
				// tracker that did not succeed stays until its Age exceeds the limit.
				if (tTracker.IsCancelled() || tTracker.IsCompleted() && (tTracker.IsSucessful() || tTracker.Age > intOldAge))
				{
					_trackerCollection.RemoveAt(intIndex);
				}
				else
				{
					// Each kept tracker compares its LastChange and raises its property
					// notifications only if the tracker changed since the last check.
					_trackerCollection[intIndex].CheckChanged();
					intIndex++;
				}
			}
		}
	}
}
