/*
 * Base for objects that own one dedicated worker thread and drive it through the states held in a
 * ThreadState. Thread_Start creates the thread and blocks until _ThreadMain leaves Starting.
 * _ThreadMain raises ThreadStarted, runs the subclass's OnRun, reports errors and finally resets
 * to Stopped. Thread_Stop marks Stopping, wakes the worker and waits for Stopped, optionally
 * aborting it after Thread_ExitAbortTime. One lock object guards the state, the worker reference,
 * the first recorded error and the wake flag, and Thread_Wait and Thread_Wake use it as a monitor
 * so OnRun can sleep until woken.
 */
using System;
using System.Threading;
using WelmeLio.Core.Logging;
using WelmeLio.Core.Threading.Extras;
using WelmeLio.Core.Threading.Model;

namespace WelmeLio.Core.Threading
{
	#region Thread Base
	public abstract class ThreadBase : IDisposable, IStartableStatus
	{
		protected ThreadBase ()
		{
		}

		/// <summary>
		/// Stops a running worker before the disposed flag is set; afterwards every member that
		/// calls _CheckDisposed throws ObjectDisposedException.
		/// </summary>
		public void Dispose ()
		{
			lock ( _objLock )
			{
				DisposeObject ( true );
				GC.SuppressFinalize ( this );
			}
		}

		/// <summary>
		/// The stop runs only on the first call and only from Dispose; the finalizer passes false,
		/// so it never touches the worker thread.
		/// </summary>
		protected virtual void DisposeObject ( bool bDisposing )
		{
			if ( !_bDisposed )
			{
				if ( bDisposing )
				{
					//dispose managed resources
					_StopThread ();
				}
			}
			_bDisposed = true;
		}

		protected bool Disposed
		{
			get
			{
				return _bDisposed;
			}
		}

		protected void _CheckDisposed ()
		{
			if ( _bDisposed )
				throw new ObjectDisposedException ( GetType ().FullName );
		}

		~ThreadBase ()
		{
			lock ( _objLock )
				DisposeObject ( false );
		} 

		#region status/misc
		public bool Running
		{
			get
			{
				return Thread_Running;
			}
		}

		public ThreadState.Status Status
		{
			get
			{
				return Thread_Status;
			}
		}

		public ActivityTrack LastAction
		{
			get
			{
				return _atLastAction;
			}
		}

		public Exception LastError
		{
			get
			{
				Exception expRet;
				lock ( _objLock )
				{
					expRet = _expThreadError;
				}
				return expRet;
			}
			// Later errors are dropped until _StartThread clears the field for the next run.
			private set
			{
				lock ( _objLock )
				{
					//so we only get the FIRST error..
					if ( _expThreadError == null )
					{
						_expThreadError = value;
					}
				}
			}
		}
		#endregion

		#region events
		//thread -> executing
		private event EventHandler _evntCallerStarting;
		public event EventHandler CallerStarting
		{
			add
			{
				lock ( _objLock )
				{
					_CheckDisposed ();
					_evntCallerStarting += value;
				}
			}
			remove
			{
				lock ( _objLock )
				{
					_CheckDisposed ();
					_evntCallerStarting -= value;
				}
			}
		}
		/// <summary>
		/// Copies the delegate under the lock so a concurrent add or remove cannot change what is
		/// invoked. _StartThread raises it on the calling thread while that thread still holds the
		/// lock, before the worker is started.
		/// </summary>
		protected virtual void OnCallerStarting ()
		{
			EventHandler evntHnd;
			lock ( _objLock )
			{
				evntHnd = (EventHandler)_evntCallerStarting;
			}

			if ( evntHnd != null )
				evntHnd ( this, EventArgs.Empty );
		}

		//executing
		private event EventHandler _evntThreadStarted;
		public event EventHandler ThreadStarted
		{
			add
			{
				lock ( _objLock )
				{
					_CheckDisposed ();
					_evntThreadStarted += value;
				}
			}
			remove
			{
				lock ( _objLock )
				{
					_CheckDisposed ();
					_evntThreadStarted -= value;
				}
			}
		}
		/// <summary>
		/// Raised on the worker before the state becomes Running, so the starting caller is still
		/// blocked in _StartThread while handlers run. An exception here skips OnRun, is recorded
		/// by _ThreadMain's outer catch and makes the start throw DelayedThreadException.
		/// </summary>
		protected virtual void OnThreadStarted ()
		{
			EventHandler evntHnd;
			lock ( _objLock )
			{
				evntHnd = (EventHandler)_evntThreadStarted;
			}

			if ( evntHnd != null )
				evntHnd ( this, EventArgs.Empty );
		}

		private event ThreadErrorEventHandler _evntThreadError;
		public event ThreadErrorEventHandler ThreadError
		{
			add
			{
				lock ( _objLock )
				{
					_CheckDisposed ();
					_evntThreadError += value;
				}
			}
			remove
			{
				lock ( _objLock )
				{
					_CheckDisposed ();
					_evntThreadError -= value;
				}
			}
		}

		/// <summary>
		/// Logs first, then raises ThreadError; besides _ThreadMain, ThreadQueue calls it for each
		/// task error the executor reports.
		/// </summary>
		protected virtual void OnThreadError ( Exception expError )
		{
			Logging.Logging.WriteError ( "Reported thread error", expError );

			ThreadErrorEventHandler evntHnd;
			lock ( _objLock )
			{
				evntHnd = (ThreadErrorEventHandler)_evntThreadError;
			}

			if ( evntHnd != null )
				evntHnd ( this, new ThreadErrorEventArgs ( expError ) );
		}

		/// <summary>
		/// Called after the abort has already been reset, so returning from here lets _ThreadMain
		/// go on to OnThreadStopped and the state reset.
		/// </summary>
		protected virtual void OnThreadAborted ( ThreadAbortException expError )
		{
		}

		//executing -> closing
		private event EventHandler _evntCallerStopping;
		public event EventHandler CallerStopping
		{
			add
			{
				lock ( _objLock )
				{
					_CheckDisposed ();
					_evntCallerStopping += value;
				}
			}
			remove
			{
				lock ( _objLock )
				{
					_CheckDisposed ();
					_evntCallerStopping -= value;
				}
			}
		}

		/// <summary>
		/// Raised from _StopThread on the stopping thread after the lock is released. An exception
		/// from a handler is recorded as LastError if none is held yet, and makes the stop end in
		/// DelayedThreadException.
		/// </summary>
		protected virtual void OnCallerStopping ()
		{
			EventHandler evntHnd;
			lock ( _objLock )
			{
				evntHnd = (EventHandler)_evntCallerStopping;
			}

			if ( evntHnd != null )
				evntHnd ( this, EventArgs.Empty );
		}

		//closing
		private event EventHandler _evntThreadStopped;
		public event EventHandler ThreadStopped
		{
			add
			{
				lock ( _objLock )
				{
					_CheckDisposed ();
					_evntThreadStopped += value;
				}
			}
			remove
			{
				lock ( _objLock )
				{
					_CheckDisposed ();
					_evntThreadStopped -= value;
				}
			}
		}

		/// <summary>
		/// bIntended is true when _StopThread, the only place that sets Stopping, requested the
		/// stop, and false when OnRun ended on its own; the base ignores it.
		/// </summary>
		protected virtual void OnThreadStopped ( bool bIntended )
		{
			EventHandler evntHnd;
			lock ( _objLock )
			{
				evntHnd = (EventHandler)_evntThreadStopped;
			}

			if ( evntHnd != null )
				evntHnd ( this, EventArgs.Empty );
		}
		#endregion

		#region General Details
		protected virtual string GetThreadName ()
		{
			return GetType ().Name;
		}
		#endregion

		#region thread management

		protected abstract void OnRun ();

		protected void Thread_Start ()
		{
			lock ( _objLock )
			{
				_CheckDisposed ();
				_StartThread ();
			}
		}

		protected void Thread_Stop ()
		{
			lock ( _objLock )
			{
				_CheckDisposed ();
				_StopThread ();
			}
		}

		/// <summary>
		/// Does nothing when no worker exists, so it never starts a stopped object; a
		/// DelayedThreadException from _StopThread skips the restart.
		/// </summary>
		protected void Thread_Restart ()
		{
			lock ( _objLock )
			{
				_CheckDisposed ();
				if ( _thrWorker != null )
				{
					_StopThread ();
					_StartThread ();
				}
			}
		}

		protected ThreadState.Status Thread_Status
		{
			get
			{
				ThreadState.Status stRet;
				lock ( _objLock )
				{
					_CheckDisposed ();
					stRet = _tsState.State;
				}
				return stRet;
			}
		}

		protected internal ThreadPriority Thread_Priority
		{
			get
			{
				ThreadPriority tpRet;
				lock ( _objLock )
				{
					_CheckDisposed ();
					tpRet = _tpPriority;
				}
				return tpRet;
			}
			set
			{
				lock ( _objLock )
				{
					_CheckDisposed ();
					if ( _tpPriority != value )
					{
						_tpPriority = value;
						// A live worker picks up the new priority at once; otherwise _StartThread
						// applies it to the next thread.
						if ( _thrWorker != null )
						{
							_thrWorker.Priority = _tpPriority;
						}
					}
				}
			}
		}

		protected bool Thread_Background
		{
			get
			{
				bool bRet;
				lock ( _objLock )
				{
					_CheckDisposed ();
					bRet = _bBackground;
				}
				return bRet;
			}
			set
			{
				lock ( _objLock )
				{
					_CheckDisposed ();
					_bBackground = value;
					if ( _thrWorker != null )
					{
						_thrWorker.IsBackground = _bBackground;
					}
				}
			}
		}

		protected int Thread_ExitAbortTime
		{
			get
			{
				int intRet;
				lock ( _objLock )
				{
					_CheckDisposed ();
					intRet = _intExitAbortTime;
				}
				return intRet;
			}
			set
			{
				lock ( _objLock )
				{
					_CheckDisposed ();
					// Refused while Stopping because _StopThread has already copied the value it
					// will use.
					if ( _tsState.TestState ( ThreadState.Status.Stopping ) )
						throw new ThreadStateException ( "The thread is stopping - ExitAbortTime can not be set now." );

					// Clamped to -1.._intStateWaitTime: -5 becomes -1 (no abort), 8000 becomes
					// 5000, and 200 stays 200.
					_intExitAbortTime = value;
					_intExitAbortTime = Math.Max ( -1, _intExitAbortTime );
					_intExitAbortTime = Math.Min ( _intStateWaitTime, _intExitAbortTime );
				}
			}
		}
		#endregion

		#region thread utilities

		/// <summary>
		/// Returns true at once, without blocking, when a wake arrived since the last wait, so a
		/// wake sent before the worker got here is not lost. Otherwise Monitor.Wait returns true if
		/// pulsed and false once nTimeOut ms pass. The flag is cleared in both cases.
		/// </summary>
		protected bool Thread_Wait ( int nTimeOut )
		{
			bool bRet = false;

			lock ( _objLock )
			{
				_CheckDisposed ();
				if ( _bWakePending )
				{
					bRet = true;
				}
				else
				{
					bRet = Monitor.Wait ( _objLock, nTimeOut );
				}

				_bWakePending = false;
			}

			return bRet;
		}

		//NOTA: CAN BE CALLED FROM IN OR OUTSIDE LOCK
		protected void Thread_Wake ()
		{
			lock ( _objLock )
			{
				_CheckDisposed ();
				_bWakePending = true;
				Monitor.Pulse ( _objLock );
			}
		}

		protected bool Thread_Running
		{
			get
			{
				return _tsState.IsRunning ();
			}
		}

		protected bool Thread_Stable
		{
			get
			{
				return _tsState.IsStable ();
			}
		}

		protected bool Thread_Required
		{
			get
			{
				return _tsState.IsRunning ();
			}
		}

		protected void LastAction_Stamp ()
		{
			_atLastAction.Mark ();
		}

		protected object SyncObject
		{
			get
			{
				return _objLock;
			}
		}

		#endregion

		#region thread runnner
		/// <summary>
		/// Worker entry point. Exceptions from OnRun are handled inside, so OnThreadStopped still
		/// runs; the outer catch covers exceptions thrown by the ThreadStarted or ThreadStopped
		/// handlers. The final reset to Stopped under the lock is what _StopThread waits for, and
		/// it also releases _StartThread if Running was never reached.
		/// </summary>
		private void _ThreadMain ()
		{
			_atLastAction.Mark ();
			try
			{
				OnThreadStarted ();
				//started, in here we are officially thread-run
				_tsState.State = ThreadState.Status.Running;

				try
				{
					OnRun ();
				}
				catch ( ThreadAbortException expError )
				{
					// ResetAbort cancels the automatic rethrow of ThreadAbortException at the end
					// of the catch, letting the thread reach the state reset.
					System.Threading.Thread.ResetAbort ();
					OnThreadAborted ( expError );
				}
				catch ( Exception expError )
				{
					LastError = expError;
					OnThreadError ( expError );
				}

				OnThreadStopped ( _tsState.TestState ( ThreadState.Status.Stopping ) );
			}
			catch ( Exception expError )
			{
				LastError = expError;
				if ( expError is ThreadAbortException )
					System.Threading.Thread.ResetAbort ();
			}

			_atLastAction.Mark ();
			lock ( _objLock )
			{
				_ResetState ();
			}
		}

		//locked locally, called from *outside*
		private void _StartThread ()
		{
			// Only a Stopped object starts; in any other state the call returns without effect.
			if ( !_tsState.TestState ( ThreadState.Status.Stopped ) )
				return;

			try
			{
				_tsState.State = ThreadState.Status.Starting;
				// Clearing the error here means the DelayedThreadException below can only come
				// from this start.
				_expThreadError = null;
				_thrWorker = new Thread ( new ThreadStart ( _ThreadMain ) );
				_thrWorker.Priority = _tpPriority;
				_thrWorker.IsBackground = _bBackground;
				_thrWorker.Name = GetThreadName ();
				OnCallerStarting ();
				_thrWorker.Start ();

				//release lock while waiting..
				try
				{
					// The caller must hold _objLock, as Thread_Start does. The worker needs the
					// lock to record errors and reset state while this thread waits up to
					// _intStateWaitTime ms for it to leave Starting.
					Monitor.Exit ( _objLock );
					_tsState.WaitForNotState ( ThreadState.Status.Starting, _intStateWaitTime );
				}
				finally
				{
					Monitor.Enter ( _objLock );
				}
			}
			catch ( Exception expError )
			{
				// A failure to create or start the thread is recorded and the state returned to
				// Stopped, then surfaces as DelayedThreadException below.
				LastError = expError;
				_ResetState ();
			}

			if ( _expThreadError != null )
				throw new DelayedThreadException ( "Starting thread", _expThreadError );
		}

		//also locked locally, also called from *outside*
		private void _StopThread ()
		{
			// Only a Running worker is stopped; a stop during Starting, or a second stop while one
			// is Stopping, returns at once.
			if ( !_tsState.TestState ( ThreadState.Status.Running ) )
				return;

			if ( _thrWorker != null )
			{
				_tsState.State = ThreadState.Status.Stopping;
				// When the worker stops itself it only marks Stopping, since it cannot wait for
				// its own exit; it is left to return from OnRun, after which _ThreadMain resets
				// the state.
				if ( _thrWorker != Thread.CurrentThread )
				{
					// Setting the flag before PulseAll means that a worker not yet inside
					// Thread_Wait still returns at once on its next wait.
					_bWakePending = true;
					Monitor.PulseAll ( _objLock );
					try
					{
						//if thread is waiting, it needs to wake, accept pulse, take lock, check state

						//grab values we need
						int nExitAbortTime = _intExitAbortTime;

						//record time
						TimeRemaining trExitWait = new TimeRemaining ( _intStateWaitTime );
						Monitor.Exit ( _objLock );

						//tell the caller what is up
						try
						{
							OnCallerStopping ();
						}
						catch ( Exception expError )
						{
							LastError = expError;
						}

						//wait a bit, see how it goes
						if ( nExitAbortTime > -1 )
						{
							//failed to exit sensibly, abort if allowed
							if ( !_tsState.WaitForState ( ThreadState.Status.Stopped, nExitAbortTime ) )
							{
								_thrWorker.Abort ();
							}
						}

						//wait a bit more one more time just for completeness
						_tsState.WaitForState ( ThreadState.Status.Stopped, trExitWait );
					}
					finally
					{
						// The lock is re-taken because the callers, Thread_Stop and Dispose,
						// release it when their lock block ends.
						Monitor.Enter ( _objLock );
					}
				}

				//if there was a delayed error; throw it now..
				if ( _expThreadError != null )
					throw new DelayedThreadException ( "Stopping thread", _expThreadError );
			}
		}

		//in lock
		private void _ResetState ()
		{
			// Dropping the worker reference and any pending wake lets the next _StartThread begin
			// from a clean Stopped state; callers hold _objLock.
			_bWakePending = false;
			_thrWorker = null;
			_tsState.State = ThreadState.Status.Stopped;
		}
		#endregion

		#region attributes

		//basic checks
		private bool _bDisposed = false;

		//thread management
		private readonly object _objLock = new object ();
		private Thread _thrWorker;   //always only reference this from within sync locks..

		//desirable thread options
		private ThreadPriority _tpPriority = ThreadPriority.BelowNormal;
		/// <summary>
		/// Background by default, so a running worker does not keep the process alive.
		/// </summary>
		private bool _bBackground = true;
		private int _intExitAbortTime = -1;	//-1 disables exit abort, 0 is instant abort, otherwise wait time before abort

		//thread state
		private readonly ThreadState _tsState = new ThreadState ();
		/// <summary>
		/// Bound in ms on the start and stop waits, and the upper limit for Thread_ExitAbortTime.
		/// </summary>
		private int _intStateWaitTime = 5000;

		//error/clean exit logging
		private Exception _expThreadError;
		/// <summary>
		/// Marked when the worker starts and finishes, and by subclasses through LastAction_Stamp.
		/// </summary>
		private readonly ActivityTrack _atLastAction = new ActivityTrack ();
		#endregion

		#region thread wake pending
		//flag to track pending wakes..
		private bool _bWakePending;
		#endregion
	}
	#endregion
}
