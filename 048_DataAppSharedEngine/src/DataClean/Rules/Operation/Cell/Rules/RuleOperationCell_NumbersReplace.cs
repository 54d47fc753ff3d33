/*
 * Cell operation carried out by Rule_NumbersReplace that reports its RuleType as Numbers_Replace
 * instead of the base default None.
 */
using DataApp.Shared.Engine.DataClean.Rules.Operation.Cell.Shared;
using WelmeLio.Core.Text.RuleEngine.Rules;

namespace DataApp.Shared.Engine.DataClean.Rules.Operation.Cell.Rules
{
    public class RuleOperationCell_NumbersReplace : RuleOperationCell_TextRule<Rule_NumbersReplace>
    {
        public override DataApp.Shared.Engine.DataClean.Constant.RuleTypeOperatorCell RuleType => DataApp.Shared.Engine.DataClean.Constant.RuleTypeOperatorCell.Numbers_Replace;

    }
}
