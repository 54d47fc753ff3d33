using System;
using System.Runtime.CompilerServices;
using DataApp.Shared.Engine.DataClean.Events;
using DataApp.Shared.Engine.DataClean.Rules;

namespace DataApp.Shared.WPFGUI.EditorDataCleaner
{
    /// <summary>
    /// Holds the rule a cell search or replace runs, and tells when it is replaced or edited.
    /// </summary>
    public class DataCleanCellRuleHost
    {
        private static readonly ConditionalWeakTable<CleanRule_Base, DataCleanCellRuleHost> _hosts = new ConditionalWeakTable<CleanRule_Base, DataCleanCellRuleHost>();

        private CleanRule_Base _hostedCleanerRule;

        public CleanRule_Base HostedCleanerRule
        {
            get => _hostedCleanerRule;
            set
            {
                if (!ReferenceEquals(_hostedCleanerRule, value))
                {
                    if (_hostedCleanerRule != null)
                        _hosts.Remove(_hostedCleanerRule);
                    _hostedCleanerRule = value;
                    if (value != null)
                    {
                        _hosts.Remove(value);
                        _hosts.Add(value, this);
                    }
                    NotifyChanged();
                }
            }
        }

        public event EventHandler<CleanerChangeEventArgs> CleanerChanged;

        /// <summary>
        /// The host holding a rule, for the rule's editor to tell of its edits; null for a rule
        /// no host holds.
        /// </summary>
        public static DataCleanCellRuleHost HostOf(CleanRule_Base rule)
        {
            return rule != null && _hosts.TryGetValue(rule, out DataCleanCellRuleHost host) ? host : null;
        }

        /// <summary>
        /// Called by the rule's editor after it changed the rule.
        /// </summary>
        public void NotifyChanged()
        {
            CleanerChanged?.Invoke(this, new CleanerChangeEventArgs(_hostedCleanerRule));
        }
    }
}
