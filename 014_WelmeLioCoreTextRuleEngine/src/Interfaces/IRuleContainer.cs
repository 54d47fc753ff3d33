/*
 * Contract for an owner that accepts a callback naming a rule that has changed.
 */
using WelmeLio.Core.Text.RuleEngine.Rules;

namespace WelmeLio.Core.Text.RuleEngine.Interfaces
{
    public interface IRuleContainer
    {
        #region METHODS
        void RuleHasChanged(Rule_Base ruleBase);
        #endregion
    }
}
