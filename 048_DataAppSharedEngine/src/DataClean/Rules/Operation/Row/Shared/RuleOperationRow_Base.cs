using System;
using DataApp.Shared.Engine.DataClean.Rules.Selection.Row.Shared;

namespace DataApp.Shared.Engine.DataClean.Rules.Operation.Row.Shared
{
    /// <summary>
    /// Adds, removes or splits the rows a row selector (SelectorID) picks.
    /// </summary>
    public abstract class RuleOperationRow_Base : CleanRule_Base
    {
        public Guid SelectorID { get; set; }

        public override RuleSelectionRow_Base GetRowSelector() => FindRowSelector(SelectorID);
    }
}
