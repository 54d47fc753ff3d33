/*
 * Holds tasks waiting to run in a locked list. Push appends, PushTop jumps the queue, and Pop
 * takes from the front, so normal pushes come out first in, first out. AddTo and AddToTop hand the
 * whole queue to a linked list and can empty it as they do.
 */
using System;
using System.Collections.Generic;
using WelmeLio.Core.Architecture.Threading.Model;

namespace WelmeLio.Core.Architecture.Threading.Specialised
{
	public class TaskQueuePending<TRun> where TRun : ITask
	{
		private readonly List<TRun> _lstTasks;

		private readonly object _syncLock = new object();

		public TaskQueuePending()
		{
			_lstTasks = new List<TRun>();
		}

		public int Count
		{
			get
			{
				lock (_syncLock)
				{
					return _lstTasks.Count;
				}
			}
		}

		public TRun this[int intIndex]
		{
			get
			{
				lock (_syncLock)
				{
					return _lstTasks[intIndex];
				}
			}
		}

		public void Push(TRun tskRequest)
		{
			lock (_syncLock)
			{
				_lstTasks.Add(tskRequest);
			}
		}

		public void PushTop(TRun tskRequest)
		{
			lock (_syncLock)
			{
				_lstTasks.Insert(0, tskRequest);
			}
		}

		public TRun Pop()
		{
			lock (_syncLock)
			{
				TRun tskNext;

				// On an empty queue the default of TRun comes back, null for reference types,
				// rather than an exception.
				tskNext = default(TRun);
				if (_lstTasks.Count > 0)
				{
					tskNext = _lstTasks[0];
					_lstTasks.RemoveAt(0);
				}

				return tskNext;
			}
		}

		public bool Contains(TRun tskFind)
		{
			lock (_syncLock)
			{
				return _lstTasks.Contains(tskFind);
			}
		}

		public bool Contains(Predicate<TRun> predCondition)
		{
			lock (_syncLock)
			{
				return _lstTasks.FindIndex(predCondition) != -1;
			}
		}

		public void Remove(TRun tskRemove)
		{
			lock (_syncLock)
			{
				if (_lstTasks.Count > 0)
				{
					// Removes only the first equal entry.
					_lstTasks.Remove(tskRemove);
				}
			}
		}

		public void Remove(Predicate<TRun> predCondition)
		{
			lock (_syncLock)
			{
				// Stops after the first match; RemoveAll removes every match.
				for (int x = 0; x < _lstTasks.Count; x++)
				{
					if (predCondition(_lstTasks[x]))
					{
						_lstTasks.RemoveAt(x);
						return;
					}
				}
			}
		}

		public void RemoveAll(Predicate<TRun> predCondition)
		{
			lock (_syncLock)
			{
				int x = 0;
				while (x < _lstTasks.Count)
				{
					if (predCondition(_lstTasks[x]))
					{
						_lstTasks.RemoveAt(x);
					}
					else
					{
						x++;
					}
				}
			}
		}

		public void Clear()
		{
			lock (_syncLock)
			{
				_lstTasks.Clear();
			}
		}

		internal void AddTo(LinkedList<TRun> lstTarget, bool bTransfer)
		{
			lock (_syncLock)
			{
				// Appends in queue order after whatever the target already holds.
				for (int x = 0; x < _lstTasks.Count; x++)
				{
					lstTarget.AddLast(_lstTasks[x]);
				}

				// With bTransfer the tasks move rather than copy.
				if (bTransfer)
				{
					_lstTasks.Clear();
				}
			}
		}

		internal void AddToTop(LinkedList<TRun> lstTarget, bool bTransfer)
		{
			lock (_syncLock)
			{
				// Walking backwards with AddFirst keeps the queue order at the head of the target:
				// queue [A, B] into [X] gives [A, B, X].
				for (int x = _lstTasks.Count - 1; x >= 0; x--)
				{
					lstTarget.AddFirst(_lstTasks[x]);
				}

				if (bTransfer)
				{
					_lstTasks.Clear();
				}
			}
		}

	}
}
