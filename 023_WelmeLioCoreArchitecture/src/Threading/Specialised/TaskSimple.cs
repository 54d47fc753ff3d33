/*
 * Base for tasks whose Execute reports its own progress: subclasses call UpdateStarted and
 * UpdateComplete to set a running flag, which IsExecuting reads under the same lock.
 */
using System;

using WelmeLio.Core.Architecture.Threading.Model;

namespace WelmeLio.Core.Architecture.Threading.Specialised
{
	public abstract class TaskSimple : ITask
	{
		private readonly object _syncLock = new object();
		private bool _bRunning = false;
		private Exception _expError;

		protected TaskSimple()
		{
		}

		#region ITask Members
		public abstract void Execute(ITaskManager tmManager, ITaskExecutor teExecutor);

		public bool Running
		{
			get
			{
				lock (_syncLock)
				{
					return _bRunning;
				}
			}
			protected set
			{
				lock (_syncLock)
				{
					_bRunning = value;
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

		bool ITask.IsExecuting()
		{
			lock (_syncLock)
			{
				return _bRunning;
			}
		}

		/// <summary>
		/// Only clears the flag; stopping the work itself is left to overrides.
		/// </summary>
		public virtual void Abandon()
		{
			Running = false;
		}
		#endregion

		public void UpdateStarted()
		{
			lock (_syncLock)
			{
				_bRunning = true;
			}
		}

		public void UpdateComplete()
		{
			lock (_syncLock)
			{
				_bRunning = false;
			}
		}

		public void UpdateComplete(Exception expError)
		{
			lock (_syncLock)
			{
				_bRunning = false;
				// Keeps the first error; a later error, or completing without one, leaves it in
				// place.
				if (_expError == null)
				{
					_expError = expError;
				}
			}
		}

	}
}
