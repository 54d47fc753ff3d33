/*
 * Counts nested holds on event raising and remembers whether any event was suppressed meanwhile.
 * Callers wrap a batch in Hold and Release, ask EventTest before each raise, and raise one event
 * when the final Release returns true. For example, Hold, Hold, EventTest (false), Release
 * (false), then Release (true).
 */
using System;

namespace WelmeLio.Core.Events
{
    public class HoldState
    {
        private int _intHoldCount;
        private bool _bPending;

        public int HoldCount => _intHoldCount;

        public bool Hold()
        {
            bool bReturn = false;

            if(_intHoldCount == 0)
            {
                _bPending = false;
                bReturn = true;
            }

            _intHoldCount++;

            return bReturn;
        }

        public bool EventTest()
        {
            if(_intHoldCount > 0)
            {
                _bPending = true;
                return false;
            }
            else
                return true;
        }

        public bool ReleasePeek()
        {
            return _intHoldCount == 1 && _bPending;
        }

        public bool Release()
        {
            bool bReturn = false;

            _intHoldCount--;
            // Clamps the count so an unmatched Release leaves it at zero instead of going
            // negative.
            _intHoldCount = Math.Max(0, _intHoldCount);

            if (_intHoldCount == 0)
            {
                bReturn = _bPending;
                _bPending = false;
            }

            return bReturn;
        }
    }
}
