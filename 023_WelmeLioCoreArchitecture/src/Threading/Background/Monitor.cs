using System;

namespace WelmeLio.Core.Architecture.Threading.Background
{
	/// <summary>
	/// Send messages to/from task running in separate thread.
	/// </summary>
	public class Monitor : IMonitored, IMonitor
	{
		private readonly object _objExecutor;
		private bool _bRunning = false;
		private Exception _expError = null;
		private readonly object _syncLock = new object();

		private string _strName = string.Empty;
		private string _strMessageTemplate = string.Empty;
		/// <summary>
		/// Starts as Queued. Only Start lowers nothing; the states after Executing are reached by
		/// raising the value.
		/// </summary>
		private readonly BackgroundState _stStatus = new BackgroundState();
		private int _intTaskPosition = -1;
		private int _intTaskSize = -1;
		private readonly DateTime _dtCreated = DateTime.Now;
		private DateTime _dtLastChange = DateTime.MinValue;

		internal Monitor(object objExecutor)
		{
			_objExecutor = objExecutor;
		}

		// --------------------------------------------------------------------------------
		/// <summary>
		/// Gets the user defined name associated with this background operation.
		/// </summary>
		public string Name
		{
			get
			{
				lock (_syncLock)
				{
					return _strName;
				}
			}
		}

		/// <summary>
		/// Gets the current status.
		/// </summary>
		public BackgroundState.Status Status
		{
			get
			{
				return _stStatus.State;
			}
		}

		/// <summary>
		/// Gets the current task position.
		/// </summary>
		public int TaskPosition
		{
			get
			{
				lock (_syncLock)
				{
					return _intTaskPosition;
				}
			}
		}

		/// <summary>
		/// Gets the total task size.
		/// </summary>
		public int TaskSize
		{
			get
			{
				lock (_syncLock)
				{
					return _intTaskSize;
				}
			}
		}

		/// <summary>
		/// Age (in milliseconds) since LastChange, or since creation before any change.
		/// </summary>
		public int Age
		{
			get
			{
				lock (_syncLock)
				{
					var tsAge = (DateTime.Now - (_dtLastChange > _dtCreated ? _dtLastChange : _dtCreated));
					return (int)tsAge.TotalMilliseconds;
				}
			}
		}

		/// <summary>
		/// Gets last update time.
		/// </summary>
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

		/// <summary>
		/// Gets the error which stopped background procedure (if it fails).
		/// </summary>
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

		/// <summary>
		/// Method to test if background operation is still processing.
		/// </summary>
		/// <returns></returns>
		public bool IsExecuting()
		{
			lock (_syncLock)
			{
				return _bRunning;
			}
		}

		/// <summary>
		/// Gets the current text message.
		/// </summary>
		/// <returns></returns>
		public string GetStatusMessage()
		{
			lock (_syncLock)
			{
				// A placeholder is used for template values that cannot be resolved.
				return Helper.MessageTemplateResolver.Resolve(_strMessageTemplate, this, "#Missing#");
			}
		}

		/// <summary>
		/// Signal to the task that it should stop now (it might not, it might just continue, so check the status).
		/// </summary>
		public void Abandon()
		{
			// Abandoned is set only if higher than the current state, so a finished Complete is
			// not overwritten. Error, being higher, stays.
			_stStatus.SetStateElevate(BackgroundState.Status.Abandoned);

			lock (_syncLock)
			{
				var itsk = _objExecutor as IStoppableTask;
				if (itsk != null)
				{
					// Stop runs while this monitor's lock is held.
					itsk.Stop(this);
				}
				_bRunning = false;
				_dtLastChange = DateTime.Now;
			}
		}

		/// <summary>
		/// Wait for background task to indicate it has completed before continuing.
		/// </summary>
		/// <param name="intTimeout">Timeout in milliseconds. Wait will abort if timeout expires.</param>
		public bool WaitCompleted(int intTimeout)
		{
			// Every state after Executing counts as finished: Complete, Abandoned or Error.
			return _stStatus.WaitForTest(delegate(BackgroundState.Status state) { return (state > BackgroundState.Status.Executing); }, intTimeout);
		}

		/// <summary>
		/// Test if background task is no longer queued or executing.
		/// </summary>
		public bool Completed()
		{
			return _stStatus.TestState(delegate(BackgroundState.Status state) { return (state > BackgroundState.Status.Executing); });
		}

		/// <summary>
		/// Test if background task has completed normally.
		/// </summary>
		public bool Sucessful()
		{
			return _stStatus.TestState(BackgroundState.Status.Complete);
		}

		// --------------------------------------------------------------------------------
		internal void Start()
		{
			// Set through the property, which pulses waiters even though the value is lower in the
			// ordering.
			_stStatus.State = BackgroundState.Status.Executing;
			lock (_syncLock)
			{
				_dtLastChange = DateTime.Now;
				_bRunning = true;
			}
		}

		internal void Complete(Exception expError)
		{
			BackgroundState.Status stNew = BackgroundState.Status.Complete;

			lock (_syncLock)
			{
				if (expError != null)
				{
					// The first error is kept; later ones do not replace it.
					if (_expError == null)
					{
						_expError = expError;
					}
					stNew = BackgroundState.Status.Error;
				}
				_bRunning = false;
				_dtLastChange = DateTime.Now;
			}

			// Raised outside the lock. An earlier Abandoned is kept over Complete, and Error still
			// overrides Abandoned.
			_stStatus.SetStateElevate(stNew);
		}

		// --------------------------------------------------------------------------------
		#region IMonitor Members
		bool IMonitor.IsExecuting()
		{
			lock (_syncLock)
			{
				return _bRunning;
			}
		}

		void IMonitor.Initialise(string strName, int intTaskSize)
		{
			lock (_syncLock)
			{
				_strName = strName;
				_intTaskSize = intTaskSize;
				_dtLastChange = DateTime.Now;
			}
		}

		void IMonitor.Initialise(string strName)
		{
			lock (_syncLock)
			{
				_strName = strName;
				_dtLastChange = DateTime.Now;
			}
		}

		void IMonitor.Initialise(int intTaskSize)
		{
			lock (_syncLock)
			{
				_intTaskSize = intTaskSize;
				_dtLastChange = DateTime.Now;
			}
		}

		void IMonitor.SetMessageTemplate(string strMessage)
		{
			lock (_syncLock)
			{
				_strMessageTemplate = strMessage;
				_dtLastChange = DateTime.Now;
			}
		}

		void IMonitor.UpdateProgress(int intTaskPosition)
		{
			lock (_syncLock)
			{
				_intTaskPosition = intTaskPosition;
				_dtLastChange = DateTime.Now;
			}
		}

		void IMonitor.UpdateError(Exception expError)
		{
			lock (_syncLock)
			{
				if (_expError == null)
				{
					// Set directly, not by raising, and only when no error was recorded before.
					_stStatus.State = BackgroundState.Status.Error;
					_bRunning = false;
					_expError = expError;
					_dtLastChange = DateTime.Now;
				}
			}
		}
		#endregion
		// --------------------------------------------------------------------------------
		/// <summary>
		/// An empty Monitor object which always evaluates as completed.
		/// </summary>
		public static MonitorEmpty Empty = new MonitorEmpty();
	}

	/// <summary>
	/// Defines a background Monitor object which shouldn't come into effect.
	/// Its simply provided to avoid timing issues associated with a set being assigned!
	/// </summary>
	public class MonitorEmpty : IMonitor
	{
		bool IMonitor.IsExecuting()
		{
			// Always reports that it is executing.
			return true;
		}

		void IMonitor.Initialise(string strName, int intTaskSize)
		{ }

		void IMonitor.Initialise(string strName)
		{ }

		void IMonitor.Initialise(int intTaskSize)
		{ }

		void IMonitor.SetMessageTemplate(string strMessage)
		{ }

		void IMonitor.UpdateProgress(int intTaskPosition)
		{ }

		void IMonitor.UpdateError(Exception expError)
		{ }
	}
}
