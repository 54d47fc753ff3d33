using System.Collections.Generic;
using DataApp.Shared.Engine.DataClean.Processors.Selection.Column.Selectors;
using DataApp.Shared.Engine.DataClean.Rules.Selection.Column.Shared;

namespace DataApp.Shared.Engine.DataClean.Rules.Selection.Column.Selectors
{
    /// <summary>
    /// Selects the columns from one name to another, in table order.
    /// </summary>
    public class RuleSelectionColumn_RangeName : RuleSelectionColumn_Base
    {
        public string FromName { get; set; } = string.Empty;

        public string ToName { get; set; } = string.Empty;

        public override object CreateProcessor() => new ProcessorSelectionColumn_RangeName(FromName, ToName);
    }
}
