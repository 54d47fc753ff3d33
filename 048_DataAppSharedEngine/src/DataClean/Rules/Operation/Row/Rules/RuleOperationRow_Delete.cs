/*
 * Row delete operation; CreateProcessor passes only the rule's ID to its processor, with no
 * further settings.
 */
using System;
using DataApp.Shared.Engine.DataClean.Processors.Operation.Row.Processors;
using DataApp.Shared.Engine.DataClean.Rules.Operation.Row.Shared;

namespace DataApp.Shared.Engine.DataClean.Rules.Operation.Row.Rules
{
    /// <summary>
    /// Removes the selected rows.
    /// </summary>
    public class RuleOperationRow_Delete : RuleOperationRow_Base
    {

        public override object CreateProcessor() => new ProcessorOperationRow_Delete(ID);
    }
}
