/*
 * Delegate shape for handlers of rule change notifications that carry RuleChangedEventArgs.
 */
using WelmeLio.Core.Text.RuleEngine.Events;

namespace WelmeLio.Core.Text.RuleEngine.Events
{
    #region DELEGATES
    public delegate void RuleChangedEventHandler(object sender, RuleChangedEventArgs e);
    #endregion
}
