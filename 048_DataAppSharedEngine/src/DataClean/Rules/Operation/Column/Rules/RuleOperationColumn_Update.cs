using System.Collections.Generic;
using DataApp.Shared.Engine.DataClean.Processors.Operation.Column.Processors;
using DataApp.Shared.Engine.DataClean.Rules.Operation.Column.Shared;

namespace DataApp.Shared.Engine.DataClean.Rules.Operation.Column.Rules
{
    /// <summary>
    /// Renames the selected columns (several get a number after the name).
    /// </summary>
    public class RuleOperationColumn_Update : RuleOperationColumn_Base
    {
        public string NewName { get; set; } = string.Empty;

        public override object CreateProcessor() => new ProcessorOperationColumn_Update(ID, NewName);
    }
}
