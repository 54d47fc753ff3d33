/*
 * Rule holding a list of column positions, which becomes an index-set selector when its processor
 * is made.
 */
using System.Collections.Generic;
using DataApp.Shared.Engine.DataClean.Processors.Selection.Column.Selectors;
using DataApp.Shared.Engine.DataClean.Rules.Selection.Column.Shared;

namespace DataApp.Shared.Engine.DataClean.Rules.Selection.Column.Selectors
{
    /// <summary>
    /// Selects the columns at the listed positions (0 is first).
    /// </summary>
    public class RuleSelectionColumn_ListIndex : RuleSelectionColumn_Base
    {
        public List<int> ColumnIndexes { get; set; } = new List<int>();

        /// <summary>
        /// The processor copies this list into a set, so duplicates do no harm and later edits to
        /// ColumnIndexes do not reach it.
        /// </summary>
        public override object CreateProcessor() => new ProcessorSelectionColumn_ListIndex(ColumnIndexes);
    }
}
