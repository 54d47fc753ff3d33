using System;
using DataApp.Shared.Engine.DataClean.Processors.Operation.Row.Processors;
using DataApp.Shared.Engine.DataClean.Rules.Operation.Row.Shared;

namespace DataApp.Shared.Engine.DataClean.Rules.Operation.Row.Rules
{
    /// <summary>
    /// Adds an empty row after each selected row.
    /// </summary>
    public class RuleOperationRow_Add : RuleOperationRow_Base
    {

        public override object CreateProcessor() => new ProcessorOperationRow_Add(ID);
    }
}
