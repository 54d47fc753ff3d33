using System;

using WelmeLio.Core.Text.RuleEngine.Rules;

namespace WelmeLio.Core.Text.RuleEngine.Events
{
	/// <summary>
	/// Occurs when the settings of a rule have been changed.
	/// </summary>
	public delegate void RuleChangedEventHandler(Object sender, RuleChangedEventArgs e);
}
