/*
 * Combines several schedules into one ISchedule. It is runnable when any child is, and its next
 * run is the soonest among the runnable children, so a task fires on whichever member comes first.
 * A single lock guards the child list for both edits and evaluation.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace WelmeLio.Core.Architecture.Threading.Model
{
	public class ScheduleCollection : ISchedule
	{
		private readonly object _syncLock = new object();
		private readonly List<ISchedule> _lstSchedules = new List<ISchedule>();

		protected internal ScheduleCollection()
		{ }

		public int Count
		{
			get
			{
				lock (_syncLock)
				{
					return _lstSchedules.Count;
				}
			}
		}

		public void Add(ISchedule jfNew)
		{
			lock (_syncLock)
			{
				_lstSchedules.Add(jfNew);
			}
		}

		public void Remove(ISchedule jfRemove)
		{
			lock (_syncLock)
			{
				_lstSchedules.Remove(jfRemove);
			}
		}

		public void Clear()
		{
			lock (_syncLock)
			{
				_lstSchedules.Clear();
			}
		}

		#region ISchedule Members
		public bool IsRunable()
		{
			lock (_syncLock)
			{
				for (int x = 0; x < _lstSchedules.Count; x++)
				{
					if (_lstSchedules[x].IsRunable())
					{
						return true;
					}
				}

				return false;
			}
		}

		public int TimeUntilNextRun(DateTime dtAnchor)
		{
			lock (_syncLock)
			{
				// Stays int.MaxValue when the list is empty or every child is disabled; runnable
				// children 5000 and 200 ms away give 200.
				int intMinTime = int.MaxValue;

				for (int x = 0; x < _lstSchedules.Count; x++)
				{
					ISchedule jfOption = _lstSchedules[x];
					if (jfOption.IsRunable())
					{
						intMinTime = Math.Min(intMinTime, jfOption.TimeUntilNextRun(dtAnchor));
					}
				}

				return intMinTime;
			}
		}
		#endregion

		public ISchedule this[int intIndex]
		{
			get
			{
				lock (_syncLock)
				{
					return _lstSchedules[intIndex];
				}
			}
		}

		public override string ToString()
		{
			return ToString(0);
		}
		public string ToString(int intIndent)
		{
			lock (_syncLock)
			{
				StringBuilder strText = new StringBuilder();

				// Concatenates each child's ToString output in list order.
				foreach (ISchedule jfString in _lstSchedules)
				{
					strText.Append(jfString.ToString());
				}

				return strText.ToString();
			}
		}
	}
}
