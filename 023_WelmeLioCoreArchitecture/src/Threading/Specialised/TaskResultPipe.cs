/*
 * Passes results between threads through a locked linked list, where Push adds at the front.
 */
using System.Collections.Generic;


namespace WelmeLio.Core.Architecture.Threading.Specialised
{
	public class TaskResultPipe<TRes>
	{
		private readonly LinkedList<TRes> _lstTasks;

		private readonly object _syncLock = new object();

		public TaskResultPipe()
		{
			_lstTasks = new LinkedList<TRes>();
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

		public void Push(TRes tskRequest)
		{
			lock (_syncLock)
			{
				_lstTasks.AddFirst(tskRequest);
			}
		}

		public TRes Pop()
		{
			lock (_syncLock)
			{
				TRes tskNext = default;

				if (_lstTasks.Count > 0)
				{
					// Pop reads the back, which holds the oldest push, so Pop gives first in,
					// first out: after pushing A, B and C it returns A.
					tskNext = _lstTasks.Last.Value;
					_lstTasks.RemoveLast();
				}

				return tskNext;
			}
		}

		public void PopTop(LinkedList<TRes> lstTarget, int intMax)
		{
			lock (_syncLock)
			{
				while (_lstTasks.Count > 0 && intMax > 0)
				{
					// PopTop and PopAll read from the front, newest first: with A, B and C pushed,
					// PopTop with a max of 2 moves C and then B.
					lstTarget.AddLast(_lstTasks.First.Value);
					_lstTasks.RemoveFirst();

					intMax--;
				}
			}
		}

		public void PopAll(LinkedList<TRes> lstTarget)
		{
			lock (_syncLock)
			{
				while (_lstTasks.Count > 0)
				{
					lstTarget.AddLast(_lstTasks.First.Value);
					_lstTasks.RemoveFirst();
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
	}
}
