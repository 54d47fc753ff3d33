using System;

namespace WelmeLio.Core.Text.RuleEngine.Events
{
    /// <summary>
    /// Eventargs for RuleSet changes
    /// </summary>
    public class RuleSetChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Rule set that was updated
        /// </summary>
        private RuleSet _rfUpdate;

        /// <summary>
        /// Constructor for RuleSetChangedEventArgs
        /// </summary>
        /// <param name="rfUpdate">New rule set</param>
        internal RuleSetChangedEventArgs(RuleSet rfUpdate)
        {
            _rfUpdate = rfUpdate;
        }

        /// <summary>
        /// Item that was updated
        /// </summary>
        public RuleSet Item
        {
            // Holds the rule set passed in at construction; it is never replaced afterwards.
            get { return _rfUpdate; }
        }
    }
}
