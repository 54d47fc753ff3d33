using System;

namespace DataApp.Shared.Engine.DataClean.Rules.Operation.Cell.Shared
{
    /// <summary>
    /// Changes the value of each cell found by its row and column selectors; CreateProcessor
    /// gives a ProcessorOperationCell_Base.
    /// </summary>
    public abstract class RuleOperationCell_Base : CleanRule_Base
    {
        public Guid RowSelectorID { get; set; }

        public Guid ColumnSelectorID { get; set; }
    }
}
