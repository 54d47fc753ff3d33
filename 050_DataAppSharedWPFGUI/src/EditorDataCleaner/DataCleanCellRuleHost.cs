using System;
using DataApp.Shared.Engine.DataClean.Events;
using DataApp.Shared.Engine.DataClean.Rules;

namespace DataApp.Shared.WPFGUI.EditorDataCleaner
{
    /// <summary>
    /// Holds the rule a cell search or replace runs, and tells when it is replaced or edited.
    /// </summary>
    public class DataCleanCellRuleHost
    {
        private CleanRule_Base _hostedCleanerRule;

        public CleanRule_Base HostedCleanerRule
        {
            get => _hostedCleanerRule;
            set
            {
                if (!ReferenceEquals(_hostedCleanerRule, value))
                {
                    _hostedCleanerRule = value;
                    NotifyChanged();
                }
            }
        }

        public event EventHandler<CleanerChangeEventArgs> CleanerChanged;

        /// <summary>
        /// Called by the rule's editor after it changed the rule.
        /// </summary>
        public void NotifyChanged()
        {
            CleanerChanged?.Invoke(this, new CleanerChangeEventArgs(_hostedCleanerRule));
        }
    }
}
