using System;
using DataApp.Shared.Engine.DataClean.Processors.Operation.Row.Processors;
using DataApp.Shared.Engine.DataClean.Rules.Operation.Row.Shared;
using DataApp.Shared.Engine.DataClean.Processors.Selection.Column.Shared;
using DataApp.Shared.Engine.DataClean.Rules.Selection.Column.Shared;

namespace DataApp.Shared.Engine.DataClean.Rules.Operation.Row.Rules
{
    /// <summary>
    /// Splits each selected row into one row per part of a column's value (ColumnSelectorID picks the column).
    /// </summary>
    public class RuleOperationRow_Split : RuleOperationRow_Base
    {
        public Guid ColumnSelectorID { get; set; }

        public string Separator { get; set; } = ",";

        public override RuleSelectionColumn_Base GetColumnSelector() => FindColumnSelector(ColumnSelectorID);

        public override object CreateProcessor() => new ProcessorOperationRow_Split(ID, GetColumnSelector()?.CreateProcessor() as ProcessorSelectionColumn_Base, Separator);
    }
}
