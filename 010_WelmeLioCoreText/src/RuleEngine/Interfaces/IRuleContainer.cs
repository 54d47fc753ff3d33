using WelmeLio.Core.Text.RuleEngine.Rules;

namespace WelmeLio.Core.Text.RuleEngine.Interfaces
{
	/// <summary>
	/// Incidates an object which can contain a Rule.
	/// </summary>
	public interface IRuleContainer
	{
		/// <summary>
		/// Effects the bindings after changing its Rule.
		/// </summary>
		void RuleHasChanged(Rule_Base ruleBase);
	}
}
