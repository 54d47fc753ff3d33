namespace WelmeLio.Core.Threading.Model
{

    /// <summary>
    /// Defines generic Synchronised State behaviours
    /// </summary>
    /// <typeparam name="T">The state type</typeparam>
    public class SyncState<T> where T : struct, System.IComparable
    {
        #region Fields

        /// <summary>
        /// Longest single wait, in milliseconds, between state checks
        /// </summary>
        private const int c_intBreathTime = 100;

        /// <summary>
        /// Monitor lock
        /// </summary>
        private readonly object _objLock = new object();

        /// <summary>
        /// Defines the _tState
        /// </summary>
        private T _tState = default(T);

        #endregion

        #region Constructors

        /// <summary>
        ///     Initialises a new instance of the <see cref="SyncState{T}" /> class.
        /// </summary>
        /// <param name="tInitial">The tInitial<see cref="T"/></param>
        public SyncState(T tInitial)
        {
            _tState = tInitial;
        }

        #endregion

        #region Methods

        /// <summary>
        /// The SetStateElevate
        /// </summary>
        /// <param name="tNew">The tNew<see cref="T"/></param>
        /// <returns>The <see cref="bool"/></returns>
        public bool SetStateElevate(T tNew)
        {
            lock (_objLock)
            {
                // Only a move to a strictly higher state is accepted, so a state can never be
                // lowered through this method, and setting the same state again returns false.
                if (tNew.CompareTo(_tState) > 0)
                {
                    _tState = tNew;
                    // Wakes every waiter so each one re-checks its own condition against the new
                    // state.
                    System.Threading.Monitor.PulseAll(_objLock);
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// The TestState
        /// </summary>
        /// <param name="tTest">The tTest<see cref="T"/></param>
        /// <returns>The <see cref="bool"/></returns>
        public bool TestState(T tTest)
        {
            lock (_objLock) { return _tState.Equals(tTest); }
        }

        /// <summary>
        /// The TestState
        /// </summary>
        /// <param name="predicateTest">The predicateTest<see cref="System.Predicate{T}"/></param>
        /// <returns>The <see cref="bool"/></returns>
        public bool TestState(System.Predicate<T> predicateTest)
        {
            // The predicate runs while the lock is held, so it must not block or call back into
            // this object.
            lock (_objLock) { return predicateTest.Invoke(_tState); }
        }

        /// <summary>
        /// The TestStateAny
        /// </summary>
        /// <param name="atTest">The atTest<see cref="T"/></param>
        /// <returns>The <see cref="bool"/></returns>
        public bool TestStateAny(params T[] atTest)
        {
            lock (_objLock)
            {
                for (int i = 0; i < atTest.Length; i++)
                {
                    if (_tState.Equals(atTest[i])) return true;
                }
                return false;
            }
        }

        /// <summary>
        /// reads and updates _tState
        /// </summary>
        public T State
        {
            get { lock (_objLock) { return _tState; } }
            // Waiters are pulsed only on a real change, and unlike SetStateElevate this setter can
            // move the state down as well as up.
            set { lock (_objLock) { if (!(Equals(_tState, value))) { _tState = value; System.Threading.Monitor.PulseAll(_objLock); } } }
        }

        /// <summary>
        /// The WaitForState
        /// </summary>
        /// <param name="tTest">The tTest<see cref="T"/></param>
        public void WaitForState(T tTest)
        {
            // The wait is capped at 100 ms, so a waiter re-checks at least that often even if a
            // pulse is missed.
            lock (_objLock) { while (!(_tState.Equals(tTest))) { System.Threading.Monitor.Wait(_objLock, c_intBreathTime); } }
        }

        /// <summary>
        /// The WaitForNotState
        /// </summary>
        /// <param name="tTest">The tTest<see cref="T"/></param>
        public void WaitForNotState(T tTest)
        {
            lock (_objLock) { while (_tState.Equals(tTest)) { System.Threading.Monitor.Wait(_objLock, c_intBreathTime); } }
        }

        /// <summary>
        /// The WaitForState
        /// </summary>
        /// <param name="tTest">The tTest<see cref="T"/></param>
        /// <param name="trTimeOut">The trTimeOut<see cref="TimeRemaining"/></param>
        /// <returns>The <see cref="bool"/></returns>
        public bool WaitForState(T tTest, TimeRemaining trTimeOut)
        {
            lock (_objLock)
            {
                // The wait is limited to the smaller of 100 ms and the time left, so the timeout
                // is kept to within about one check.
                while (!(_tState.Equals(tTest)) && !trTimeOut.Expired)
                { System.Threading.Monitor.Wait(_objLock, System.Math.Min(c_intBreathTime, trTimeOut.MilliSecondsRemaining)); }
                // The state is tested again after the loop, so a match that arrives just as time
                // runs out still returns true.
                return _tState.Equals(tTest);
            }
        }

        /// <summary>
        /// The WaitForState
        /// </summary>
        /// <param name="tTest">The tTest<see cref="T"/></param>
        /// <param name="nTimeOut">The nTimeOut<see cref="int"/></param>
        /// <returns>The <see cref="bool"/></returns>
        public bool WaitForState(T tTest, int nTimeOut)
        {
            // The countdown starts before the lock is taken, so time spent waiting for the lock
            // counts toward the timeout.
            TimeRemaining trtimeRemaining = new TimeRemaining(nTimeOut);
            lock (_objLock)
            {
                while (!(_tState.Equals(tTest)) && !trtimeRemaining.Expired)
                { System.Threading.Monitor.Wait(_objLock, System.Math.Min(c_intBreathTime, trtimeRemaining.MilliSecondsRemaining)); }
                return _tState.Equals(tTest);
            }
        }

        /// <summary>
        /// The WaitForNotState
        /// </summary>
        /// <param name="tTest">The tTest<see cref="T"/></param>
        /// <param name="trTimeOut">The trTimeOut<see cref="TimeRemaining"/></param>
        /// <returns>The <see cref="bool"/></returns>
        public bool WaitForNotState(T tTest, TimeRemaining trTimeOut)
        {
            lock (_objLock)
            {
                while (_tState.Equals(tTest) && !trTimeOut.Expired)
                { System.Threading.Monitor.Wait(_objLock, System.Math.Min(c_intBreathTime, trTimeOut.MilliSecondsRemaining)); }
                return !(_tState.Equals(tTest));
            }
        }

        /// <summary>
        /// The WaitForNotState
        /// </summary>
        /// <param name="tTest">The tTest<see cref="T"/></param>
        /// <param name="nTimeOut">The nTimeOut<see cref="int"/></param>
        /// <returns>The <see cref="bool"/></returns>
        public bool WaitForNotState(T tTest, int nTimeOut)
        {
            TimeRemaining trtimeRemaining = new TimeRemaining(nTimeOut);
            lock (_objLock)
            {
                while (_tState.Equals(tTest) && !trtimeRemaining.Expired)
                { System.Threading.Monitor.Wait(_objLock, System.Math.Min(c_intBreathTime, trtimeRemaining.MilliSecondsRemaining)); }
                return !(_tState.Equals(tTest));
            }
        }

        /// <summary>
        /// The WaitForTest
        /// </summary>
        /// <param name="predicateTest">The predicateTest<see cref="System.Predicate{T}"/></param>
        /// <param name="nTimeOut">The nTimeOut<see cref="int"/></param>
        /// <returns>The <see cref="bool"/></returns>
        public bool WaitForTest(System.Predicate<T> predicateTest, int nTimeOut)
        {
            TimeRemaining trtimeRemaining = new TimeRemaining(nTimeOut);
            lock (_objLock)
            {
                while (!(predicateTest.Invoke(_tState)) && !trtimeRemaining.Expired)
                { System.Threading.Monitor.Wait(_objLock, System.Math.Min(c_intBreathTime, trtimeRemaining.MilliSecondsRemaining)); }
                // Like the loop test, this calls the predicate while the lock is held, and the
                // result reflects the final state.
                return predicateTest.Invoke(_tState);
            }
        }

        #endregion
    }

}
