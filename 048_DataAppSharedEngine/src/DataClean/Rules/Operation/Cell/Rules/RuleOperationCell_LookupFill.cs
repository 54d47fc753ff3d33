using System.Collections.Generic;
using DataApp.Shared.Engine.DataClean.Processors.Operation.Cell.Processors;
using DataApp.Shared.Engine.DataClean.Rules.Operation.Cell.Shared;

namespace DataApp.Shared.Engine.DataClean.Rules.Operation.Cell.Rules
{
    /// <summary>
    /// Puts a lookup's Replace text in each cell whose whole value is its Find text.
    /// </summary>
    public class RuleOperationCell_LookupFill : RuleOperationCell_Base
    {
        public List<LookupItem> LookupItems { get; set; } = new List<LookupItem>();

        public bool MatchCase { get; set; }

        public override object CreateProcessor() => new ProcessorOperationCell_Lookup(LookupItems, MatchCase, true);
    }
}
