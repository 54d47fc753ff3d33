using System;
using System.Collections.Generic;
using WelmeLio.Core.Architecture.Threading.Specialised;

namespace WelmeLio.Core.Architecture.Threading.Model
{
	/// <summary>
	/// A thread safe task queue manager. Lock all access via sync object.
	/// Store queued tasks.
	/// </summary>
	/// <typeparam name="TRun">The type of tasks to queue.</typeparam>
	public class TaskQueue<TRun> where TRun : ITask
	{
		/// <summary>
		/// Owner that is woken after every push so that queued work gets dispatched.
		/// </summary>
		private readonly ITaskManager _tmOwner;
		private readonly LinkedList<TRun> _lstTasks;
		private readonly object _syncLock = new object();

		public TaskQueue(ITaskManager tmOwner)
		{
			_tmOwner = tmOwner;
			_lstTasks = new LinkedList<TRun>();
		}

		// --------------------------------------------------------------------------------
		/// <summary>
		/// Count of queued tasks.
		/// </summary>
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
		// --------------------------------------------------------------------------------
		/// <summary>
		/// Append new task to queue.
		/// </summary>
		/// <param name="tskRequest">The new task.</param>
		public void Push(TRun tskRequest)
		{
			lock (_syncLock)
			{
				_lstTasks.AddLast(tskRequest);
			}

			// The manager is woken outside the lock, so it can Pop without contending with this
			// push.
			_tmOwner.WakeManager();
		}

		/// <summary>
		/// Append new task to queue.
		/// </summary>
		/// <param name="tskRequest">The new task.</param>
		/// <param name="bFirst"><see langword="true"/> to insert as first queued task, <see langword="false"/> to append at end of queue.</param>
		public void Push(TRun tskRequest, bool bFirst)
		{
			lock (_syncLock)
			{
				if (bFirst)
				{
					_lstTasks.AddFirst(tskRequest);
				}
				else
				{
					_lstTasks.AddLast(tskRequest);
				}
			}

			_tmOwner.WakeManager();
		}

		/// <summary>
		/// Append a pending queue to queue.
		/// </summary>
		/// <param name="tqpTasks">The pending queue to send to this queue.</param>
		/// <param name="bTransfer"><see langword="true"/> to transfer queue content out of pending queue, <see langword="false"/> to copy queue.</param>
		public void Push(TaskQueuePending<TRun> tqpTasks, bool bTransfer)
		{
			lock (_syncLock)
			{
				// The pending queue adds straight into the internal list while this lock is held.
				tqpTasks.AddTo(_lstTasks, bTransfer);
			}

			_tmOwner.WakeManager();
		}

		/// <summary>
		/// Either return the existing("matching") tasks in queue, else create (and queue) new task.
		/// Queued task is always appended to list.
		/// </summary>
		/// <param name="predCondition">Condition to find matching task(s).</param>
		/// <param name="delCreateTask">Function to call to create task if required.</param>
		/// <returns>An existing or newly created task.</returns>
		public TRun PushCreate(Predicate<TRun> predCondition, CreateTaskDelegate delCreateTask)
		{
			TRun tskPush = default(TRun);

			lock (_syncLock)
			{
				for (LinkedListNode<TRun> hNode = _lstTasks.First; hNode != null; hNode = hNode.Next)
				{
					if (predCondition(hNode.Value))
					{
						//	we found a matching task
						tskPush = hNode.Value;
						break;
					}
				}
				// The match test uses default(TRun). A found task equal to the default value is
				// treated as no match, and a new task is then created.
				if (Equals(tskPush, default(TRun)))
				{
					//	Couldnt find a matching task, so add one of our own
					tskPush = delCreateTask();
					_lstTasks.AddLast(tskPush);
				}
			}

			_tmOwner.WakeManager();

			return tskPush;
		}

		/// <summary>
		/// Insert new task as top task in queue.
		/// </summary>
		/// <param name="tskRequest">The new task.</param>
		public void PushTop(TRun tskRequest)
		{
			lock (_syncLock)
			{
				_lstTasks.AddFirst(tskRequest);
			}

			_tmOwner.WakeManager();
		}

		/// <summary>
		/// Prepend a pending queue to queue.
		/// </summary>
		/// <param name="tqpTasks">The pending queue to send to this queue.</param>
		/// <param name="bTransfer"><see langword="true"/> to transfer queue content out of pending queue, <see langword="false"/> to copy queue.</param>
		public void PushTop(TaskQueuePending<TRun> tqpTasks, bool bTransfer)
		{
			lock (_syncLock)
			{
				tqpTasks.AddToTop(_lstTasks, bTransfer);
			}

			_tmOwner.WakeManager();
		}

		/// <summary>
		/// Either return the existing("matching") tasks in queue, else create (and queue) new task.
		/// Queued task is always prepended to list, or moved to top of list.
		/// </summary>
		/// <param name="predCondition">Condition to find matching task(s).</param>
		/// <param name="delCreateTask">Function to call to create task if required.</param>
		/// <returns>An existing or newly created task.</returns>
		public TRun PushTopCreate(Predicate<TRun> predCondition, CreateTaskDelegate delCreateTask)
		{
			TRun tskPush = default(TRun);

			lock (_syncLock)
			{
				for (LinkedListNode<TRun> hNode = _lstTasks.First; hNode != null; hNode = hNode.Next)
				{
					if (predCondition(hNode.Value))
					{
						//	found a matching task so move it to top
						_lstTasks.Remove(hNode);
						_lstTasks.AddFirst(hNode);

						tskPush = hNode.Value;
						break;
					}
				}
				if (Equals(tskPush, default(TRun)))
				{
					//	Couldnt find a matching task, so add one of our own
					tskPush = delCreateTask();
					_lstTasks.AddFirst(tskPush);
				}
			}

			_tmOwner.WakeManager();

			return tskPush;
		}

		/// <summary>
		/// Test if given task is queued.
		/// </summary>
		/// <param name="tskFind"></param>
		/// <returns><see langword="true"/> if found, else <see langword="false"/></returns>
		public bool Contains(TRun tskFind)
		{
			lock (_syncLock)
			{
				return _lstTasks.Contains(tskFind);
			}
		}

		/// <summary>
		/// Test if queue contains any tasks which pass a given test.
		/// </summary>
		/// <returns><see langword="true"/> if any tasks pass test, else <see langword="false"/></returns>
		public bool Contains(Predicate<TRun> predCondition)
		{
			lock (_syncLock)
			{
				for (LinkedListNode<TRun> node = _lstTasks.First; node != null; node = node.Next)
				{
					if (predCondition(node.Value))
					{
						return true;
					}
				}
			}

			return false;
		}

		// --------------------------------------------------------------------------------
		/// <summary>
		/// Remove given task from list.
		/// Note that this method will take longer to locate and remove the matching task,
		/// compared to <see cref="Pop"/> which will just remove the first item.
		/// </summary>
		public void Remove(TRun tskRemove)
		{
			lock (_syncLock)
			{
				// LinkedList.Remove removes only the first occurrence and does nothing if the task
				// is absent.
				if (_lstTasks.Count > 0)
				{
					_lstTasks.Remove(tskRemove);
				}
			}
		}

		/// <summary>
		/// Remove given queued task.
		/// </summary>
		/// <param name="predCondition">Condition to find matching task.</param>
		public void Remove(Predicate<TRun> predCondition)
		{
			Remove(predCondition, null);
		}

		/// <summary>
		/// Remove given queued task.
		/// </summary>
		/// <param name="predCondition">Condition to find matching task.</param>
		/// <param name="actionPostRemove">Optional function executed on task when task is removed.</param>
		public void Remove(Predicate<TRun> predCondition, Action<TRun> actionPostRemove)
		{
			lock (_syncLock)
			{
				for (LinkedListNode<TRun> hNode = _lstTasks.First; hNode != null; hNode = hNode.Next)
				{
					if (predCondition(hNode.Value))
					{
						// Only the first match is removed. The callback runs under the lock after
						// the node is unlinked.
						_lstTasks.Remove(hNode);
						if (actionPostRemove != null)
						{
							actionPostRemove(hNode.Value);
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// Remove all tasks which pass the tests.
		/// </summary>
		/// <param name="predCondition">Condition to find matching task.</param>
		public void RemoveAll(Predicate<TRun> predCondition)
		{
			RemoveAll(predCondition, null);
		}

		/// <summary>
		/// Remove all tasks which pass the tests.
		/// </summary>
		/// <param name="predCondition">Condition to find matching task.</param>
		/// <param name="actionPostRemove">Optional function executed on task when task is removed.</param>
		public void RemoveAll(Predicate<TRun> predCondition, Action<TRun> actionPostRemove)
		{
			lock (_syncLock)
			{
				var hNode = _lstTasks.First;
				while (hNode != null)
				{
					// The next node is taken before any removal, because Remove clears the removed
					// node's links.
					var hNext = hNode;
					hNode = hNode.Next;

					if (predCondition(hNext.Value))
					{
						_lstTasks.Remove(hNext);
						if (actionPostRemove != null)
						{
							actionPostRemove(hNext.Value);
						}
					}
				}
			}
		}

		/// <summary>
		/// Remove all queued tasks, append to another queue. Remember to LOCK YOURSELF OUT FIRST
		/// </summary>
		public void TransferTo(TaskQueuePending<TRun> tqpTasks)
		{
			lock (_syncLock)
			{
				// Tasks keep their order in the pending queue; the list is cleared only after all
				// of them are copied.
				foreach (TRun trItem in _lstTasks)
				{
					tqpTasks.Push(trItem);
				}

				_lstTasks.Clear();
			}
		}

		/// <summary>
		/// Remove all queued tasks which pass a given test, and append to another queue. Remember to LOCK YOURSELF OUT FROM TASKMANAGER FIRST
		/// </summary>
		/// <param name="predCondition">Condition to test tasks against.</param>
		/// <param name="tqpTasks">The pending queue to transfer tasks to.</param>
		public void TransferTo(Predicate<TRun> predCondition, TaskQueuePending<TRun> tqpTasks)
		{
			lock (_syncLock)
			{
				// Same look-ahead pattern as RemoveAll, so unlinking the current node does not end
				// the walk.
				var hNode = _lstTasks.First;
				while (hNode != null)
				{
					var hNext = hNode;
					hNode = hNode.Next;

					if (predCondition(hNext.Value))
					{
						_lstTasks.Remove(hNext);
						tqpTasks.Push(hNext.Value);
					}
				}
			}
		}

		/// <summary>
		/// Remove all queued tasks.
		/// </summary>
		public void Clear()
		{
			Clear(null);
		}

		/// <summary>
		/// Remove all queued tasks.
		/// </summary>
		/// <param name="actionPostRemove">Optional function executed on task when task is removed.</param>
		public void Clear(Action<TRun> actionPostRemove)
		{
			lock (_syncLock)
			{
				if (actionPostRemove != null)
				{
					// The callback sees each task before the list is cleared, still under the
					// lock.
					foreach (TRun item in _lstTasks)
					{
						actionPostRemove(item);
					}
				}

				_lstTasks.Clear();
			}
		}

		// --------------------------------------------------------------------------------
		/// <summary>
		/// Pop next task off the queue.
		/// </summary>
		/// <returns>Next task, or default object (null) if queue is empty.</returns>
		/// <seealso cref="TaskManager"/>
		internal TRun Pop()
		{
			// An empty queue returns default(TRun), which callers must treat as "nothing to run".
			TRun trItem = default(TRun);

			lock (_syncLock)
			{
				if (_lstTasks.Count > 0)
				{
					trItem = _lstTasks.First.Value;
					_lstTasks.RemoveFirst();
				}
			}

			return trItem;
		}

		/// <summary>
		/// Puts a popped task back at the head so it is tried first again. It does not wake the
		/// manager.
		/// </summary>
		internal void UnPop(TRun tUnPop)
		{
			lock (_syncLock)
			{
				_lstTasks.AddFirst(tUnPop);
			}
		}

		/// <summary>
		/// Represents the method that creates a <typeparamref name="TRun"/> object.
		/// </summary>
		/// <returns>A newly created object of type <typeparamref name="TRun"/>.</returns>
		public delegate TRun CreateTaskDelegate();
	}
}
