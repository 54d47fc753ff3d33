using System;

namespace DataApp.Shared.WPFGUI.Shared
{
    /// <summary>
    /// Collects bursts of changes into one: a change is acted on once no other change has been
    /// marked for the delay.
    /// </summary>
    public class DebounceFlag
    {
        private readonly TimeSpan _delay;
        private bool _changed;
        private DateTime _lastChange;
        private readonly bool _holdUntilComplete;

        public DebounceFlag(int delayMilliseconds)
        {
            _delay = TimeSpan.FromMilliseconds(delayMilliseconds);
        }

        /// <summary>
        /// With holdUntilComplete a change stays pending after PerformChange until CompleteChange.
        /// </summary>
        public DebounceFlag(int delayMilliseconds, bool holdUntilComplete) : this(delayMilliseconds)
        {
            _holdUntilComplete = holdUntilComplete;
        }

        public bool ChangePending => _changed;

        /// <summary>
        /// True when a change is pending and the delay has passed since the last mark; the change
        /// stays pending.
        /// </summary>
        public bool PeekChange()
        {
            return _changed && DateTime.UtcNow - _lastChange >= _delay;
        }

        /// <summary>
        /// The pending change has been acted on.
        /// </summary>
        public void CompleteChange()
        {
            _changed = false;
        }

        public void MarkChange()
        {
            _changed = true;
            _lastChange = DateTime.UtcNow;
        }

        /// <summary>
        /// Marks a change to be acted on at the next check.
        /// </summary>
        public void MarkChangeImmediate()
        {
            _changed = true;
            _lastChange = DateTime.UtcNow - _delay;
        }

        /// <summary>
        /// True (once) when a change is pending and the delay has passed since the last mark.
        /// </summary>
        public bool PerformChange()
        {
            if (PeekChange())
            {
                _changed = _holdUntilComplete;
                return true;
            }
            return false;
        }
    }
}
