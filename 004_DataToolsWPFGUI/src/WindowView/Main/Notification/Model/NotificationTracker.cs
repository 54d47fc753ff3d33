/*
 * Wraps an ITracker for binding. It passes status, message and progress through, and hides
 * progress unless the task is active with a positive size and a position no larger than that size.
 * It remembers the tracker's LastChange. CheckChanged, which NotificationCollection.PurgeOldTasks
 * calls, compares that stored value with the current one and raises notifications for every
 * displayed property when it has changed.
 */
using System;

using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Common;

namespace DataTools.WPFGUI.WindowView.Main.Notification.Model
{
	public class NotificationTracker : NotificationObject
	{
		#region Variable

		private readonly ITracker _trackerWrapped;
		private DateTime? _dtLastChange;

		#endregion //Variable

		#region Constructor
		internal NotificationTracker(ITracker tModel)
		{
			_trackerWrapped = tModel;
			_dtLastChange = _trackerWrapped.LastChange;
		}
		#endregion //Constructor

		#region Properties

		public ITracker Tracker
		{ get { return _trackerWrapped; } }

		public ActionState.Status Status
		{ get { return _trackerWrapped.Status; } }

		public string Message
		{ get { return _trackerWrapped.GetStatusMessage(); } }

		public int TaskPosition
		{
			get
			{
				// When progress is hidden, both TaskPosition and TaskSize report 0. A position of
				// 12 with a size of 10 therefore shows as 0 of 0.
				if (ProgressVisible) { return _trackerWrapped.TaskPosition; }
				return 0;
			}
		}

		public int TaskSize
		{
			get
			{
				if (ProgressVisible) { return _trackerWrapped.TaskSize; }
				return 0;
			}
		}

		public bool ProgressVisible
		{
			get
			{
				return _trackerWrapped.IsActive() && _trackerWrapped.TaskSize > 0 && _trackerWrapped.TaskPosition <= _trackerWrapped.TaskSize;
			}
		}
		#endregion //Properties

		internal bool CheckChanged()
		{
			// The nullable comparison treats null against a value as a change, and null against
			// null as no change.
			if (_dtLastChange != _trackerWrapped.LastChange)
			{
				_dtLastChange = _trackerWrapped.LastChange;
				RaisePropertyChanged(nameof(Status));
				RaisePropertyChanged(nameof(Message));
				RaisePropertyChanged(nameof(ProgressVisible));
				RaisePropertyChanged(nameof(TaskPosition));
				RaisePropertyChanged(nameof(TaskSize));
				// The return value tells the caller whether notifications were raised.
				return true;
			}
			return false;
		}
	}
}
