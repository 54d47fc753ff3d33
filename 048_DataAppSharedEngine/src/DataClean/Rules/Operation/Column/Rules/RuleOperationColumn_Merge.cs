using System.Collections.Generic;
using DataApp.Shared.Engine.DataClean.Processors.Operation.Column.Processors;
using DataApp.Shared.Engine.DataClean.Rules.Operation.Column.Shared;

namespace DataApp.Shared.Engine.DataClean.Rules.Operation.Column.Rules
{
    /// <summary>
    /// Joins the values of the selected columns into the first of them and removes the others.
    /// </summary>
    public class RuleOperationColumn_Merge : RuleOperationColumn_Base
    {
        public string Separator { get; set; } = " ";

        public override object CreateProcessor() => new ProcessorOperationColumn_Merge(ID, Separator);
    }
}
