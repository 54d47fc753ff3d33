/*
 * Cell operation carried out by Rule_DateTimeReplace that also reports its RuleType as
 * DateTime_Replace instead of the base default None.
 */
using DataApp.Shared.Engine.DataClean.Rules.Operation.Cell.Shared;
using WelmeLio.Core.Text.RuleEngine.Rules;

namespace DataApp.Shared.Engine.DataClean.Rules.Operation.Cell.Rules
{
    public class RuleOperationCell_DateTimeReplace : RuleOperationCell_TextRule<Rule_DateTimeReplace>
    {
        public override DataApp.Shared.Engine.DataClean.Constant.RuleTypeOperatorCell RuleType => DataApp.Shared.Engine.DataClean.Constant.RuleTypeOperatorCell.DateTime_Replace;

    }
}
