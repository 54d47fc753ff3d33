/*
 * A lock-guarded list of results. Push adds at the front and Pop takes from the back, so Push and
 * Pop give first-in, first-out order, while PopTop and PopAll move entries from the front, newest
 * first, appending them to a caller's list. E.g. pushing A, B, C leaves C, B, A; Pop returns A,
 * and PopTop with a maximum of 2 appends C then B.
 */
namespace WelmeLio.Core.Threading.Specialised
	{
	using System;
	using System.Collections.Generic;
	using System.Threading;

	public class TaskResultPipe<TRes>
		{
		private readonly LinkedList<TRes> m_lstTasks;
		private readonly Object m_objLock = new Object();

		public TaskResultPipe()
			{
			m_lstTasks = new LinkedList<TRes>();
			}

		public Int32 Count
			{
			get
				{
				Boolean bLocked = false;
				try
					{
					Monitor.Enter(m_objLock, ref bLocked);
					return m_lstTasks.Count;
					}
				finally
					{
					if (bLocked)
						{
						Monitor.Exit(m_objLock);
						}
					}
				}
			}

		public void Push(TRes tskRequest)
			{
			Boolean bLocked = false;
			try
				{
				Monitor.Enter(m_objLock, ref bLocked);
				m_lstTasks.AddFirst(tskRequest);
				}
			finally
				{
				if (bLocked)
					{
					Monitor.Exit(m_objLock);
					}
				}
			}

		/// <summary>
		/// On an empty pipe returns default(TRes), which cannot be told apart from a pushed default
		/// value.
		/// </summary>
		public TRes Pop()
			{
			Boolean bLocked = false;
			try
				{
				Monitor.Enter(m_objLock, ref bLocked);
				TRes tskRequest = default(TRes);
				if (m_lstTasks.Count > 0)
					{
					tskRequest = m_lstTasks.Last.Value;
					m_lstTasks.RemoveLast();
					}
				return tskRequest;
				}
			finally
				{
				if (bLocked)
					{
					Monitor.Exit(m_objLock);
					}
				}
			}

		/// <summary>
		/// A maximum of zero or less moves nothing; the target list is filled while holding only
		/// this pipe's lock.
		/// </summary>
		public void PopTop(LinkedList<TRes> lstTarget, int intMax)
			{
			Boolean bLocked = false;
			try
				{
				Monitor.Enter(m_objLock, ref bLocked);
				while ((m_lstTasks.Count > 0) && (intMax > 0))
					{
					lstTarget.AddLast(m_lstTasks.First.Value);
					m_lstTasks.RemoveFirst();
					intMax--;
					}
				}
			finally
				{
				if (bLocked)
					{
					Monitor.Exit(m_objLock);
					}
				}
			}

		public void PopAll(LinkedList<TRes> lstTarget)
			{
			Boolean bLocked = false;
			try
				{
				Monitor.Enter(m_objLock, ref bLocked);
				while (m_lstTasks.Count > 0)
					{
					lstTarget.AddLast(m_lstTasks.First.Value);
					m_lstTasks.RemoveFirst();
					}
				}
			finally
				{
				if (bLocked)
					{
					Monitor.Exit(m_objLock);
					}
				}
			}

		public void Clear()
			{
			Boolean bLocked = false;
			try
				{
				Monitor.Enter(m_objLock, ref bLocked);
				m_lstTasks.Clear();
				}
			finally
				{
				if (bLocked)
					{
					Monitor.Exit(m_objLock);
					}
				}
			}
		}
	}
