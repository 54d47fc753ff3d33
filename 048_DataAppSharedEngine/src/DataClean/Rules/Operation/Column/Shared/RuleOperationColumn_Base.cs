using System;
using DataApp.Shared.Engine.DataClean.Rules.Selection.Column.Shared;

namespace DataApp.Shared.Engine.DataClean.Rules.Operation.Column.Shared
{
    /// <summary>
    /// Changes the columns a column selector (SelectorID) picks: their names, order or number.
    /// </summary>
    public abstract class RuleOperationColumn_Base : CleanRule_Base
    {
        public Guid SelectorID { get; set; }

        public override RuleSelectionColumn_Base GetColumnSelector() => FindColumnSelector(SelectorID);
    }
}
