using System;

using WelmeLio.Core.Text.RuleEngine.Rules;

namespace WelmeLio.Core.Text.RuleEngine.Events
{
	/// <summary>
	/// Occurs when the settings of a rule set has been changed.
	/// </summary>
	public delegate void RuleSetChangedEventHandler(Object sender, RuleSetChangedEventArgs e);
}
