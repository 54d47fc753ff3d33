/*
 * Changes the case of cell text by building the text engine's Rule_ChangeCase with NewCase and
 * wrapping that rule's processor in ProcessorOperationCell_TextRule.
 */
using DataApp.Shared.Engine.DataClean.Processors.Operation.Cell.Processors;
using DataApp.Shared.Engine.DataClean.Rules.Operation.Cell.Shared;
using WelmeLio.Core.Text.RuleEngine.Rules;

namespace DataApp.Shared.Engine.DataClean.Rules.Operation.Cell.Rules
{
    /// <summary>
    /// Changes the case of the cell, as the rule engine's Rule_ChangeCase does.
    /// </summary>
    public class RuleOperationCell_ChangeCase : RuleOperationCell_Base
    {
        public Rule_ChangeCase.CaseChange NewCase { get; set; } = Rule_ChangeCase.CaseChange.Title;

        public override object CreateProcessor()
        {
            // NewCase is read when the processor is made, so changing it later leaves processors
            // already created unchanged.
            Rule_ChangeCase rule = new Rule_ChangeCase { NewCase = NewCase };
            return new ProcessorOperationCell_TextRule(rule.GetProcessor());
        }
    }
}
