/*
 * Lookup cell operation set apart from the fill variant by its RuleType, Text_Replace_Lookup, and
 * by one processor argument.
 */
using System.Collections.Generic;
using DataApp.Shared.Engine.DataClean.Processors.Operation.Cell.Processors;
using DataApp.Shared.Engine.DataClean.Rules.Operation.Cell.Shared;

namespace DataApp.Shared.Engine.DataClean.Rules.Operation.Cell.Rules
{
    /// <summary>
    /// Replaces each lookup's Find text inside the cells by its Replace text.
    /// </summary>
    public class RuleOperationCell_LookupReplace : RuleOperationCell_Base
    {
        public override DataApp.Shared.Engine.DataClean.Constant.RuleTypeOperatorCell RuleType => DataApp.Shared.Engine.DataClean.Constant.RuleTypeOperatorCell.Text_Replace_Lookup;

        public List<LookupItem> LookupItems { get; set; } = new List<LookupItem>();

        public bool MatchCase { get; set; }

        /// <summary>
        /// Builds the same lookup processor as the fill rule, from the same items and MatchCase,
        /// but passes false where the fill rule passes true.
        /// </summary>
        public override object CreateProcessor() => new ProcessorOperationCell_Lookup(LookupItems, MatchCase, false);
    }
}
