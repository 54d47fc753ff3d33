using System;
using DataApp.Shared.Engine.DataClean.Rules;

namespace DataApp.Shared.Engine.DataClean.Events
{
    /// <summary>
    /// The rule a host holds changed.
    /// </summary>
    public class CleanerChangeEventArgs : EventArgs
    {
        public CleanerChangeEventArgs(CleanRule_Base rule)
        {
            Rule = rule;
        }

        public CleanRule_Base Rule { get; }
    }
}
