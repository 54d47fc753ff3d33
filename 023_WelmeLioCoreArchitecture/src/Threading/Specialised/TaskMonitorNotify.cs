/*
 * Base class for tasks that publish a status, a message, a last change time and a first error, and
 * report each change through an optional callback. Subclasses call the protected Update methods
 * from Execute. Every field is read and written under one lock, and the callback runs after the
 * lock is released, so status readers on other threads are not held up while it runs.
 */
using System;
using WelmeLio.Core.Architecture.Threading.Model;

namespace WelmeLio.Core.Architecture.Threading.Specialised
{
	public abstract class TaskMonitorNotify : ITask
	{
		public enum State
		{
			Queued,
			Executing,
			Abandoned,
			Error,
			Complete
		}

		private readonly TaskStatusCallback _delStatusCallback;

		private readonly object _syncLock = new object();
		/// <summary>
		/// Defaults to Queued, the first enum value, until a subclass updates it.
		/// </summary>
		private State _stStatus;
		private DateTime _dtLastChange = DateTime.Now;
		private string _strMessage = string.Empty;
		private Exception _expError = null;

		protected TaskMonitorNotify(TaskStatusCallback delStatusCallback)
		{
			_delStatusCallback = delStatusCallback;
		}

		public State Status
		{
			get
			{
				lock (_syncLock)
				{
					return _stStatus;
				}
			}
		}

		public DateTime LastChange
		{
			get
			{
				lock (_syncLock)
				{
					return _dtLastChange;
				}
			}
		}

		public string Message
		{
			get
			{
				lock (_syncLock)
				{
					return _strMessage;
				}
			}
		}

		public Exception Error
		{
			get
			{
				lock (_syncLock)
				{
					return _expError;
				}
			}
		}

		protected object SyncObject => _syncLock;

		protected void UpdateError(Exception expError)
		{
			bool bNotify = false;

			lock (_syncLock)
			{
				// Only the first error is recorded and notified; later calls change nothing and
				// raise no callback.
				if (_expError == null)
				{
					_stStatus = State.Error;
					_expError = expError;

					_dtLastChange = DateTime.Now;

					bNotify = _delStatusCallback != null;
				}
			}

			if (bNotify)
			{
				_delStatusCallback(this);
			}
		}

		protected void UpdateStatus(State stNew)
		{
			bool bNotify = false;

			lock (_syncLock)
			{
				if (_stStatus != stNew)
				{
					_stStatus = stNew;

					_dtLastChange = DateTime.Now;

					bNotify = _delStatusCallback != null;
				}
			}

			if (bNotify)
			{
				_delStatusCallback(this);
			}
		}

		protected void UpdateStatus(State stNew, string strMessage)
		{
			bool bNotify = false;

			lock (_syncLock)
			{
				if (_stStatus != stNew)
				{
					_stStatus = stNew;

					_dtLastChange = DateTime.Now;

					bNotify = _delStatusCallback != null;
				}

				// A change of message alone also notifies; string.Compare treats null and empty as
				// different, so going from null to empty counts as a change.
				if (string.Compare(_strMessage, strMessage) != 0)
				{
					_strMessage = strMessage;

					_dtLastChange = DateTime.Now;

					bNotify = _delStatusCallback != null;
				}
			}

			if (bNotify)
			{
				_delStatusCallback(this);
			}
		}

		public virtual bool IsExecuting()
		{
			lock (_syncLock)
			{
				return _stStatus == State.Executing;
			}
		}

		public abstract void Execute(ITaskManager tmManager, ITaskExecutor teExecutor);

		public abstract void Abandon();


	}
}
