/*
 * Base for tasks whose subclasses implement Execute and report progress through UpdateStarted and
 * UpdateComplete. A private lock guards both the running flag and the stored error, and SyncObject
 * hands that same lock to subclasses. Abandon only clears the flag; subclasses can override it to
 * stop their work.
 */
namespace WelmeLio.Core.Threading.Specialised
	{
	using System;
	using System.Threading;

	public abstract class TaskSimple : ITask
		{
		private Boolean _bRunning;
		private Object _objLock = new object();
		private Exception _expError = null;

		public abstract void Execute(ITaskManager tmManager, ITaskExecutor teExecutor);

		public Boolean Running
			{
			get
				{
				Boolean bLocked = false;
				try
					{
					Monitor.Enter(_objLock, ref bLocked);
					return _bRunning;
					}
				finally
					{
					if (bLocked)
						{
						Monitor.Exit(_objLock);
						}
					}
				}
			protected set
				{
				Boolean bLocked = false;
				try
					{
					Monitor.Enter(_objLock, ref bLocked);
					_bRunning = value;
					}
				finally
					{
					if (bLocked)
						{
						Monitor.Exit(_objLock);
						}
					}
				}
			}

		/// <summary>
		/// Null until an error is passed to UpdateComplete.
		/// </summary>
		public Exception Error
			{
			get
				{
				Boolean bLocked = false;
				try
					{
					Monitor.Enter(_objLock, ref bLocked);
					return _expError;
					}
				finally
					{
					if (bLocked)
						{
						Monitor.Exit(_objLock);
						}
					}
				}
			}

		protected object SyncObject
			{
			get { return _objLock; }
			}

		Boolean ITask.IsExecuting()
			{
			Boolean bLocked = false;
			try
				{
				Monitor.Enter(_objLock, ref bLocked);
				return _bRunning;
				}
			finally
				{
				if (bLocked)
					{
					Monitor.Exit(_objLock);
					}
				}
			}

		/// <summary>
		/// Goes through the Running setter, so the flag changes under the lock.
		/// </summary>
		public virtual void Abandon()
			{
			Running = false;
			}

		public void UpdateStarted()
			{
			Boolean bLocked = false;
			try
				{
				Monitor.Enter(_objLock, ref bLocked);
				_bRunning = true;
				}
			finally
				{
				if (bLocked)
					{
					Monitor.Exit(_objLock);
					}
				}
			}

		public void UpdateComplete()
			{
			Boolean bLocked = false;
			try
				{
				Monitor.Enter(_objLock, ref bLocked);
				_bRunning = false;
				}
			finally
				{
				if (bLocked)
					{
					Monitor.Exit(_objLock);
					}
				}
			}

		/// <summary>
		/// Keeps only the first error: later calls still clear the flag but leave Error unchanged,
		/// and a null argument stores nothing new. UpdateComplete without an argument never resets
		/// Error either.
		/// </summary>
		public void UpdateComplete(Exception expError)
			{
			Boolean bLocked = false;
			try
				{
				Monitor.Enter(_objLock, ref bLocked);
				_bRunning = false;
				if (_expError == null)
					{
					_expError = expError;
					}
				}
			finally
				{
				if (bLocked)
					{
					Monitor.Exit(_objLock);
					}
				}
			}
		}
	}
