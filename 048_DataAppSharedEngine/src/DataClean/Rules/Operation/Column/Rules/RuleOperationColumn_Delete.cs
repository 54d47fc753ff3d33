/*
 * Column delete operation; CreateProcessor passes only the rule's ID to its processor, with no
 * further settings.
 */
using System.Collections.Generic;
using DataApp.Shared.Engine.DataClean.Processors.Operation.Column.Processors;
using DataApp.Shared.Engine.DataClean.Rules.Operation.Column.Shared;

namespace DataApp.Shared.Engine.DataClean.Rules.Operation.Column.Rules
{
    /// <summary>
    /// Removes the selected columns.
    /// </summary>
    public class RuleOperationColumn_Delete : RuleOperationColumn_Base
    {

        public override object CreateProcessor() => new ProcessorOperationColumn_Delete(ID);
    }
}
