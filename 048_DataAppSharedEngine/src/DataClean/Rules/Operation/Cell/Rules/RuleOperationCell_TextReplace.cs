/*
 * Search-and-replace cell operation that keeps its own settings and copies them into a new
 * Rule_TextReplace each time a processor is made.
 */
using DataApp.Shared.Engine.DataClean.Processors.Operation.Cell.Processors;
using DataApp.Shared.Engine.DataClean.Rules.Operation.Cell.Shared;
using WelmeLio.Core.Text.RuleEngine.Rules;

namespace DataApp.Shared.Engine.DataClean.Rules.Operation.Cell.Rules
{
    /// <summary>
    /// Replaces text in the cell, as the rule engine's Rule_TextReplace does.
    /// </summary>
    public class RuleOperationCell_TextReplace : RuleOperationCell_Base
    {
        /// <summary>
        /// Reports Text_Replace where the base class would report None.
        /// </summary>
        public override DataApp.Shared.Engine.DataClean.Constant.RuleTypeOperatorCell RuleType => DataApp.Shared.Engine.DataClean.Constant.RuleTypeOperatorCell.Text_Replace;

        public string SearchFor { get; set; } = string.Empty;

        public string ReplaceWith { get; set; } = string.Empty;

        public bool MatchCase { get; set; } = false;

        public bool WholeWord { get; set; } = false;

        public Rule_TextReplace.SearchOptions SearchType { get; set; } = Rule_TextReplace.SearchOptions.Normal;

        public override object CreateProcessor()
        {
            // A fresh rule object on each call holds copies of these values, so changing the
            // properties later does not alter a processor already built.
            Rule_TextReplace rule = new Rule_TextReplace
            {
                SearchFor = SearchFor,
                ReplaceWith = ReplaceWith,
                MatchCase = MatchCase,
                WholeWord = WholeWord,
                SearchType = SearchType
            };
            // Wrapped in the same text-rule adapter that the generic TextRule base uses.
            return new ProcessorOperationCell_TextRule(rule.GetProcessor());
        }
    }
}
