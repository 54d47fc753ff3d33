/*
 * A notification history list built on BoundCollection that exposes a HaveMessages flag for
 * binding. Every collection-change override raises HaveMessages before passing the change to the
 * base class, so the flag is refreshed whichever overload the base raises for an add, remove,
 * replace or move. The list is not capped on insert: PargeExtra must be called to trim it back to
 * its capacity.
 */
using System.Collections.Specialized;

using WelmeLio.Core.MVVM.ViewModel;

namespace DataTools.WPFGUI.WindowView.Main.Notification.Model
{
	public class NotificationHistory : BoundCollection<NotificationMessage>
	{
		#region Variable

		/// <summary>
		/// This capacity is read only by PargeExtra, so Count can exceed it until that method runs.
		/// </summary>
		private readonly int _maxCapacity = 20;

		#endregion //Variable

		#region Constructor
		internal NotificationHistory()
		{
		}
		#endregion //Constructor

		#region Properties

		public bool HaveMessages
		{
			get
			{
				if (Count > 0) { return true; }
				return false;
			}
		}
		#endregion //Properties

		public void PargeExtra()
		{
			// Trimming removes from the end of the list. With 23 entries, the items at indexes 22,
			// 21 and 20 are removed, which leaves 20.
			while (Count > _maxCapacity)
			{
				RemoveAt(Count - 1);
			}
		}

		protected override void OnCollectionChanged(NotifyCollectionChangedAction changeAction)
		{
			// HaveMessages is raised before the base change event so bindings see the flag update
			// together with the list change.
			RaisePropertyChanged(nameof(HaveMessages));
			base.OnCollectionChanged(changeAction);
		}

		protected override void OnCollectionChanged(NotifyCollectionChangedAction changeAction, NotificationMessage value, int intIndex)
		{
			RaisePropertyChanged(nameof(HaveMessages));
			base.OnCollectionChanged(changeAction, value, intIndex);
		}

		protected override void OnCollectionChanged(NotifyCollectionChangedAction changeAction, NotificationMessage value, NotificationMessage oldValue, int intIndex)
		{
			RaisePropertyChanged(nameof(HaveMessages));
			base.OnCollectionChanged(changeAction, value, oldValue, intIndex);
		}

		protected override void OnCollectionChanged(NotifyCollectionChangedAction changeAction, NotificationMessage value, int intIndex, int oldIndex)
		{
			RaisePropertyChanged(nameof(HaveMessages));
			base.OnCollectionChanged(changeAction, value, intIndex, oldIndex);
		}
	}
}
