using System.Collections.Generic;
using DataApp.Shared.Engine.DataClean.Processors.Operation.Column.Processors;
using DataApp.Shared.Engine.DataClean.Rules.Operation.Column.Shared;

namespace DataApp.Shared.Engine.DataClean.Rules.Operation.Column.Rules
{
    /// <summary>
    /// Splits the value of the first selected column at a separator into new columns.
    /// </summary>
    public class RuleOperationColumn_Split : RuleOperationColumn_Base
    {
        public string Separator { get; set; } = ",";

        public List<SplitColumn> SplitColumns { get; set; } = new List<SplitColumn>();

        public override object CreateProcessor() => new ProcessorOperationColumn_Split(ID, Separator, SplitColumns);
    }
}
