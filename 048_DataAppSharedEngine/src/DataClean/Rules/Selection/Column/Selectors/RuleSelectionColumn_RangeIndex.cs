using System.Collections.Generic;
using DataApp.Shared.Engine.DataClean.Processors.Selection.Column.Selectors;
using DataApp.Shared.Engine.DataClean.Rules.Selection.Column.Shared;

namespace DataApp.Shared.Engine.DataClean.Rules.Selection.Column.Selectors
{
    /// <summary>
    /// Selects the columns from one position to another (0 is first).
    /// </summary>
    public class RuleSelectionColumn_RangeIndex : RuleSelectionColumn_Base
    {
        public int FromIndex { get; set; }

        public int ToIndex { get; set; }

        public override object CreateProcessor() => new ProcessorSelectionColumn_RangeIndex(FromIndex, ToIndex);
    }
}
