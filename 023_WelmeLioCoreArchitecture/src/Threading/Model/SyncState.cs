using System;
using System.Threading;

namespace WelmeLio.Core.Architecture.Threading.Model
{
	/// <summary>
	/// Maintains the thread synchronisaton state of given object.
	/// </summary>
	/// <typeparam name="T">The type of the thread state object.</typeparam>
	public class SyncState<T> where T : struct, IComparable
	{
		/// <summary>
		/// Guarded by _syncLock and changed only through State or SetStateElevate, both of which
		/// pulse waiters, so every wait loop re-checks on each change.
		/// </summary>
		private T _tState;
		private readonly object _syncLock = new object();
		/// <summary>
		/// Upper bound, in milliseconds, on each Monitor.Wait, so a waiter re-checks its condition
		/// at least this often even if no pulse arrives.
		/// </summary>
		private const int c_intBreathTime = 100;

		/// <summary>
		/// Create instance on SyncState.
		/// </summary>
		/// <param name="tInitial"></param>
		public SyncState(T tInitial)
		{
			_tState = tInitial;
		}

		// --------------------------------------------------------------------------------
		/// <summary>
		/// Assign new sync state, but only to the object is higher than existing value.
		/// Reset wait flags and alert potential waiting threads.
		/// </summary>
		/// <param name="tNew">The new value to assign.</param>
		/// <returns><see langword="true"/> if assigned, else <see langword="false"/></returns>
		public bool SetStateElevate(T tNew)
		{
			lock (_syncLock)
			{
				// Only a strictly higher value by CompareTo is stored; an equal or lower value is
				// ignored and no waiter is woken. For an enum this follows declaration order.
				if (tNew.CompareTo(_tState) > 0)
				{
					_tState = tNew;
					// Wakes every waiter so each one can re-test its own condition against the new
					// value.
					Monitor.PulseAll(_syncLock);
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Test if thread state is of given value.
		/// </summary>
		/// <returns><see langword="true"/> if state matches given value, else <see langword="false"/></returns>
		public bool TestState(T tTest)
		{
			lock (_syncLock)
			{
				// object.Equals boxes both values; for a struct this compares by value.
				return object.Equals(_tState, tTest);
			}
		}

		/// <summary>
		/// Test if thread state matches given condition.
		/// </summary>
		/// <returns><see langword="true"/> if state matches given condition, else <see langword="false"/></returns>
		public bool TestState(Predicate<T> predicateTest)
		{
			lock (_syncLock)
			{
				// The predicate runs while the lock is held, so it must not block or wait on this
				// object from another thread.
				return predicateTest(_tState);
			}
		}

		/// <summary>
		/// Test if thread state matches given condition.
		/// </summary>
		/// <returns><see langword="true"/> if state matches given condition, else <see langword="false"/></returns>
		/// <seealso cref="TestStateAny" />
		public bool TestState(Func<SyncState<T>, bool> funcTest)
		{
			lock (_syncLock)
			{
				// The callback gets this instance with the lock already held. The lock is
				// re-entrant, so the callback may read State or call TestState on the same thread.
				return funcTest(this);
			}
		}

		/// <summary>
		/// Test if thread state is any one of the given values.
		/// </summary>
		/// <returns><see langword="true"/> if state matches any of the given values, else <see langword="false"/></returns>
		/// <seealso cref="TestState" />
		public bool TestStateAny(params T[] atTest)
		{
			lock (_syncLock)
			{
				// An empty array never matches, so it returns false.
				for (int i = 0; i < atTest.Length; i++)
				{
					if (object.Equals(_tState, atTest[i]))
					{
						return true;
					}
				}

				return false;
			}
		}

		// --------------------------------------------------------------------------------
		/// <summary>
		/// Gets or sets the current thread state. Resets wait flags.
		/// </summary>
		public T State
		{
			get
			{
				lock (_syncLock)
				{
					return _tState;
				}
			}
			set
			{
				lock (_syncLock)
				{
					// Setting the same value again does not pulse, so waiters are not woken for
					// nothing.
					if (!object.Equals(_tState, value))
					{
						_tState = value;
						Monitor.PulseAll(_syncLock);
					}
				}
			}
		}

		// --------------------------------------------------------------------------------
		/// <summary>
		/// Wait for object to get in to given state.
		/// </summary>
		/// <param name="tTest">The new state to wait for.</param>
		public void WaitForState(T tTest)
		{
			lock (_syncLock)
			{
				while (!object.Equals(_tState, tTest))
				{
					// Wait releases the lock while sleeping. The loop re-checks after a pulse, a
					// spurious wake-up or the breath timeout. With no timeout this can block
					// forever.
					Monitor.Wait(_syncLock, c_intBreathTime);
				}
			}
		}

		/// <summary>
		/// Wait for object to leave given state.
		/// </summary>
		/// <param name="tTest">The state to wait to leave.</param>
		public void WaitForNotState(T tTest)
		{
			lock (_syncLock)
			{
				while (object.Equals(_tState, tTest))
				{
					Monitor.Wait(_syncLock, c_intBreathTime);
				}
			}
		}

		/// <summary>
		/// Wait for object to get in to given state.
		/// </summary>
		/// <param name="tTest">The new state to wait for.</param>
		/// <returns><see langword="true"/> if state matches, else <see langword="false"/> if timeout occurs first.</returns>
		public bool WaitForState(T tTest, TimeRemaining trTimeOut)
		{
			lock (_syncLock)
			{
				// The state is tested before the timeout, so an expired or zero timeout still
				// returns true when the state already matches.
				while (!object.Equals(_tState, tTest) && !trTimeOut.Expired)
				{
					// The wait is capped by the time left. Example: with 40 ms remaining it waits
					// 40 ms rather than 100.
					Monitor.Wait(_syncLock, Math.Min(c_intBreathTime, trTimeOut.MilliSecondsRemaining));
				}

				// Re-tested under the lock, so the result shows the state at return time, not why
				// the loop ended.
				return object.Equals(_tState, tTest);
			}
		}

		/// <summary>
		/// Wait for object to get into given state.
		/// </summary>
		/// <param name="tTest">The new state to wait for.</param>
		/// <returns><see langword="true"/> if state matches, else <see langword="false"/> if timeout occurs first.</returns>
		public bool WaitForState(T tTest, int nTimeOut)
		{
			// The deadline starts before the lock is taken, so time spent waiting for the lock
			// counts against the timeout.
			var trTO = new TimeRemaining(nTimeOut);

			lock (_syncLock)
			{
				while (!object.Equals(_tState, tTest) && !trTO.Expired)
				{
					Monitor.Wait(_syncLock, Math.Min(c_intBreathTime, trTO.MilliSecondsRemaining));
				}

				return object.Equals(_tState, tTest);
			}
		}

		/// <summary>
		/// Wait for object to leave given state.
		/// </summary>
		/// <param name="tTest">The state to wait to leave.</param>
		/// <returns><see langword="true"/> if state differs, else <see langword="false"/> if timeout occurs first.</returns>
		public bool WaitForNotState(T tTest, TimeRemaining trTimeOut)
		{
			lock (_syncLock)
			{
				while (object.Equals(_tState, tTest) && !trTimeOut.Expired)
				{
					Monitor.Wait(_syncLock, Math.Min(c_intBreathTime, trTimeOut.MilliSecondsRemaining));
				}

				return !object.Equals(_tState, tTest);
			}
		}

		/// <summary>
		/// Wait for object to leave given state.
		/// </summary>
		/// <param name="tTest">The state to wait to leave.</param>
		/// <returns><see langword="true"/> if state differs, else <see langword="false"/> if timeout occurs first.</returns>
		public bool WaitForNotState(T tTest, int nTimeOut)
		{
			var trTO = new TimeRemaining(nTimeOut);

			lock (_syncLock)
			{
				while (object.Equals(_tState, tTest) && !trTO.Expired)
				{
					Monitor.Wait(_syncLock, Math.Min(c_intBreathTime, trTO.MilliSecondsRemaining));
				}

				return !object.Equals(_tState, tTest);
			}
		}

		/// <summary>
		/// Wait for object to get into a state which passes the given test.
		/// </summary>
		/// <returns><see langword="true"/> if state passes the test, else <see langword="false"/> if timeout occurs first.</returns>
		public bool WaitForTest(Predicate<T> predicateTest, int nTimeOut)
		{
			var trTO = new TimeRemaining(nTimeOut);

			lock (_syncLock)
			{
				// The predicate is called under the lock on every pass and once more for the
				// result, so it should have no side effects.
				while (!predicateTest(_tState) && !trTO.Expired)
				{
					Monitor.Wait(_syncLock, Math.Min(c_intBreathTime, trTO.MilliSecondsRemaining));
				}

				return predicateTest(_tState);
			}
		}
	}
}
