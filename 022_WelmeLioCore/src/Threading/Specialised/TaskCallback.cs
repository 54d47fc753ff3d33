/*
 * Adapts a delegate into a task: Execute raises the running flag, passes this task to the delegate
 * and lowers the flag in a finally block, so an exception from the delegate still clears it before
 * propagating. Abandon only clears the flag and does not stop the delegate. The constructor is
 * protected, so instances come from derived types.
 */
namespace WelmeLio.Core.Threading.Specialised
	{
	using System;
	using System.Threading;

	public class TaskCallback : ITask
		{
		private readonly TaskCallbackDelegate m_delStatusCallback;
		private readonly Object m_objLock = new Object();
		private Boolean m_bRunning = false;

		protected TaskCallback(TaskCallbackDelegate delStatusCallback)
			{
			m_delStatusCallback = delStatusCallback;
			}

		protected object SyncObject
			{
			get { return m_objLock; }
			}

		#region ITask Members

		public Boolean Running
			{
			get
				{
				Boolean bLocked = false;
				try
					{
					Monitor.Enter(m_objLock, ref bLocked);
					return m_bRunning;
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

		void ITask.Execute(ITaskManager tmManager, ITaskExecutor teExecutor)
			{
			try
				{
				m_bRunning = true;
				m_delStatusCallback(this);
				}
			finally
				{
				m_bRunning = false;
				}
			}

		Boolean ITask.IsExecuting()
			{
			return m_bRunning;
			}

		void ITask.Abandon()
			{
			Boolean bLocked = false;
			try
				{
				Monitor.Enter(m_objLock, ref bLocked);
				m_bRunning = false;
				}
			finally
				{
				if (bLocked)
					{
					Monitor.Exit(m_objLock);
					}
				}
			}

		#endregion
		}
	}
