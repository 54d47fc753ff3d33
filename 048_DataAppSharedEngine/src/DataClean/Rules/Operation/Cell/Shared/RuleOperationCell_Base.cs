using System;
using DataApp.Shared.Engine.DataClean.Constant;
using DataApp.Shared.Engine.DataClean.Rules.Selection.Column.Shared;
using DataApp.Shared.Engine.DataClean.Rules.Selection.Row.Shared;

namespace DataApp.Shared.Engine.DataClean.Rules.Operation.Cell.Shared
{
    /// <summary>
    /// Changes the cells where a row selector's rows meet a column selector's columns.
    /// </summary>
    public abstract class RuleOperationCell_Base : CleanRule_Base
    {
        public Guid RowSelectorID { get; set; }

        public Guid ColumnSelectorID { get; set; }

        /// <summary>
        /// Which search and replace kind the rule is; None for other operations.
        /// </summary>
        public virtual RuleTypeOperatorCell RuleType => RuleTypeOperatorCell.None;

        /// <summary>
        /// The column selector the operation works on (for grouping), or null.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public RuleSelectionColumn_Base ColumnSelector => GetColumnSelector();

        public override RuleSelectionColumn_Base GetColumnSelector() => FindColumnSelector(ColumnSelectorID);

        public override RuleSelectionRow_Base GetRowSelector() => FindRowSelector(RowSelectorID);
    }
}
