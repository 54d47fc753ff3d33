/*
 * Rule holding column names and a case flag for the name-list selector.
 */
using System.Collections.Generic;
using DataApp.Shared.Engine.DataClean.Processors.Selection.Column.Selectors;
using DataApp.Shared.Engine.DataClean.Rules.Selection.Column.Shared;

namespace DataApp.Shared.Engine.DataClean.Rules.Selection.Column.Selectors
{
    /// <summary>
    /// Selects the columns whose names are listed.
    /// </summary>
    public class RuleSelectionColumn_ListName : RuleSelectionColumn_Base
    {
        public List<string> ColumnNames { get; set; } = new List<string>();

        public bool MatchCase { get; set; } = false;

        /// <summary>
        /// The processor reads ColumnNames and MatchCase once, in its constructor, so changes made
        /// afterwards do not affect it.
        /// </summary>
        public override object CreateProcessor() => new ProcessorSelectionColumn_ListName(this);
    }
}
