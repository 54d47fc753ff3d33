/*
 * Keeps the agenda list that the schedule thread scans. It holds one AgendaItem per task, matched
 * by object.Equals on the task, so adding a task that is already present updates its schedule
 * instead of adding a second entry. Every member takes the same private lock, but each call locks
 * on its own, so a caller looping over Count and the indexer can see the list change between
 * calls. CountIminentTasks lets the manager judge how many worker threads will be wanted soon.
 */
using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Architecture.Threading.Model
{
	public class AgendaItemCollection<TRun> where TRun : ITask
	{
		private ITaskManager _tmOwner;
		private readonly List<AgendaItem<TRun>> _lstScheduledItems;

		private readonly object _syncLock = new object();


		internal AgendaItemCollection(ITaskManager tmOwner)
		{
			_tmOwner = tmOwner;
			_lstScheduledItems = new List<AgendaItem<TRun>>();
		}

		public int Count
		{
			get
			{
				lock (_syncLock)
				{
					return _lstScheduledItems.Count;
				}
			}
		}

		public AgendaItem<TRun> this[int intIndex]
		{
			get
			{
				lock (_syncLock)
				{
					return _lstScheduledItems[intIndex];
				}
			}
		}

		/// <summary>
		/// Adds the task with no run time limit; TimeSpan.Zero makes AgendaItem.TimeUntilEnd report
		/// int.MaxValue.
		/// </summary>
		public AgendaItem<TRun> Add(ISchedule scDiary, TRun tAdd)
		{
			return Add(scDiary, TimeSpan.Zero, tAdd);
		}

		public AgendaItem<TRun> Add(ISchedule scDiary, TimeSpan txMaxRunTime, TRun tAdd)
		{
			lock (_syncLock)
			{
				AgendaItem<TRun> asiItem = null;

				asiItem = _lstScheduledItems.Find(
					delegate(AgendaItem<TRun> test)
					{
						return
							object.Equals(test.Task, tAdd);
					}
				);

				if (asiItem == null)
				{
					asiItem = new AgendaItem<TRun>(scDiary, txMaxRunTime, tAdd);
					_lstScheduledItems.Add(asiItem);
				}
				else
				{
					// For a task already present only the schedule is replaced, and its LastStart
					// and MaxRunTime stay as they were; a null schedule throws here, though a new
					// item accepts one.
					asiItem.UpdateSchedule(scDiary);
				}

				return asiItem;
			}
		}

		public void Remove(TRun tRemove)
		{
			lock (_syncLock)
			{
				int intIndex = _lstScheduledItems.FindIndex(delegate(AgendaItem<TRun> test) { return object.Equals(test.Task, tRemove); });

				if (intIndex != -1)
				{
					_lstScheduledItems.RemoveAt(intIndex);
				}
			}
		}

		public void RemoveAll(Predicate<TRun> predicateRemove)
		{
			lock (_syncLock)
			{
				int intIndex = 0;

				// The index only advances when nothing was removed, so adjacent matches such as
				// [A, A, B] are all caught.
				while (intIndex < _lstScheduledItems.Count)
				{
					if (predicateRemove(_lstScheduledItems[intIndex].Task))
					{
						_lstScheduledItems.RemoveAt(intIndex);
					}
					else
					{
						intIndex++;
					}
				}
			}
		}

		public void Clear()
		{
			lock (_syncLock)
			{
				_lstScheduledItems.Clear();
			}
		}

		public bool Contains(TRun tRun)
		{
			return IndexOf(tRun) != -1;
		}

		public AgendaItem<TRun> Find(TRun tRun)
		{
			lock (_syncLock)
			{
				return _lstScheduledItems.Find(
					delegate(AgendaItem<TRun> test)
					{
						return
							object.Equals(test.Task, tRun);
					}
				);
			}
		}

		public int IndexOf(TRun tRun)
		{
			lock (_syncLock)
			{
				return _lstScheduledItems.FindIndex(
					delegate(AgendaItem<TRun> test)
					{
						return
							object.Equals(test.Task, tRun);
					}
				);
			}
		}

		/// <summary>
		/// Counts tasks already executing plus runnable tasks whose next run, in milliseconds from
		/// their last start, is at most intTimeWhithin away; overdue tasks give negative times and
		/// are counted too.
		/// </summary>
		public int CountIminentTasks(int intTimeWhithin)
		{
			lock (_syncLock)
			{
				int intCount = 0;

				for (int x = 0; x < _lstScheduledItems.Count; x++)
				{
					AgendaItem<TRun> asiItem = _lstScheduledItems[x];

					if (asiItem.Task.IsExecuting())
					{
						intCount++;
					}
					else if (asiItem.Adjenda.IsRunable() && asiItem.Adjenda.TimeUntilNextRun(asiItem.LastStart) <= intTimeWhithin)
					{
						intCount++;
					}

				}

				return intCount;
			}
		}
	}
}
