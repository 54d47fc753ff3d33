using System.Collections.Generic;
using DataApp.Shared.Engine.DataClean.Processors.Operation.Column.Processors;
using DataApp.Shared.Engine.DataClean.Rules.Operation.Column.Shared;

namespace DataApp.Shared.Engine.DataClean.Rules.Operation.Column.Rules
{
    /// <summary>
    /// Adds a copy of each selected column after it.
    /// </summary>
    public class RuleOperationColumn_Copy : RuleOperationColumn_Base
    {

        public override object CreateProcessor() => new ProcessorOperationColumn_Copy(ID);
    }
}
