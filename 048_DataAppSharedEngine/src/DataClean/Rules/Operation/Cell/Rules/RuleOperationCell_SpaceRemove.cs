/*
 * Cell operation carried out by the rule engine's Rule_SpaceRemove through the shared text-rule
 * processor.
 */
using DataApp.Shared.Engine.DataClean.Rules.Operation.Cell.Shared;
using WelmeLio.Core.Text.RuleEngine.Rules;

namespace DataApp.Shared.Engine.DataClean.Rules.Operation.Cell.Rules
{
    public class RuleOperationCell_SpaceRemove : RuleOperationCell_TextRule<Rule_SpaceRemove>
    {
    }
}
