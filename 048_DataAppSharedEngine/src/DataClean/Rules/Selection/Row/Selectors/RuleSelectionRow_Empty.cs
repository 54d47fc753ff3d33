using System;
using DataApp.Shared.Engine.DataClean.Processors.Selection.Column.Shared;
using DataApp.Shared.Engine.DataClean.Processors.Selection.Row.Selectors;
using DataApp.Shared.Engine.DataClean.Rules.Selection.Column.Shared;
using DataApp.Shared.Engine.DataClean.Rules.Selection.Row.Shared;

namespace DataApp.Shared.Engine.DataClean.Rules.Selection.Row.Selectors
{
    /// <summary>
    /// Selects the rows whose cells in the columns of a column selector are all empty, or (Filled)
    /// all filled.
    /// </summary>
    public class RuleSelectionRow_Empty : RuleSelectionRow_Base
    {
        public Guid ColumnSelectorID { get; set; }

        public bool Filled { get; set; }

        public override RuleSelectionColumn_Base GetColumnSelector() => FindColumnSelector(ColumnSelectorID);

        public override Constant.RuleTypeSelectorRow RuleType => Constant.RuleTypeSelectorRow.Empty;

        public override object CreateProcessor() => new ProcessorSelectionRow_Empty(GetColumnSelector()?.CreateProcessor() as ProcessorSelectionColumn_Base, Filled);
    }
}
