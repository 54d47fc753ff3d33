/*
 * Rule side of the all-columns selector: it holds no settings and creates a
 * ProcessorSelectionColumn_All, which matches every non-null column.
 */
using DataApp.Shared.Engine.DataClean.Processors.Selection.Column.Selectors;
using DataApp.Shared.Engine.DataClean.Rules.Selection.Column.Shared;

namespace DataApp.Shared.Engine.DataClean.Rules.Selection.Column.Selectors
{
    /// <summary>
    /// Selects every column.
    /// </summary>
    public class RuleSelectionColumn_All : RuleSelectionColumn_Base
    {
        public override object CreateProcessor() => new ProcessorSelectionColumn_All();
    }
}
