using System.Collections.Generic;
using DataApp.Shared.Engine.DataClean.Processors.Operation.Column.Processors;
using DataApp.Shared.Engine.DataClean.Rules.Operation.Column.Shared;

namespace DataApp.Shared.Engine.DataClean.Rules.Operation.Column.Rules
{
    /// <summary>
    /// Moves the selected columns, in order, to a position (0 is first).
    /// </summary>
    public class RuleOperationColumn_Move : RuleOperationColumn_Base
    {
        public int Position { get; set; }

        public override object CreateProcessor() => new ProcessorOperationColumn_Move(ID, Position);
    }
}
