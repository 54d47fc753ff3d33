/*
 * Describes a row filter as data and turns it into a processor; the column selector is held only
 * by its ID and looked up when the processor is made, and the text to match travels with the case
 * flag.
 */
using System;
using DataApp.Shared.Engine.DataClean.Processors.Selection.Column.Shared;
using DataApp.Shared.Engine.DataClean.Processors.Selection.Row.Selectors;
using DataApp.Shared.Engine.DataClean.Rules.Selection.Column.Shared;
using DataApp.Shared.Engine.DataClean.Rules.Selection.Row.Shared;

namespace DataApp.Shared.Engine.DataClean.Rules.Selection.Row.Selectors
{
    /// <summary>
    /// Selects the rows with a value in a column of a column selector.
    /// </summary>
    public class RuleSelectionRow_Filter : RuleSelectionRow_Base
    {
        public Guid ColumnSelectorID { get; set; }

        public string Value { get; set; } = string.Empty;

        public bool MatchCase { get; set; }

        public override RuleSelectionColumn_Base GetColumnSelector() => FindColumnSelector(ColumnSelectorID);

        public override Constant.RuleTypeSelectorRow RuleType => Constant.RuleTypeSelectorRow.Filter;

        /// <summary>
        /// When no selector is found for the ID, or its processor is not a
        /// ProcessorSelectionColumn_Base, the filter processor is built with null in its place.
        /// </summary>
        public override object CreateProcessor() => new ProcessorSelectionRow_Filter(GetColumnSelector()?.CreateProcessor() as ProcessorSelectionColumn_Base, Value, MatchCase);
    }
}
