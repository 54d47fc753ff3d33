/*
 * Delegate shape for handlers notified with a RuleSetChangedEventArgs payload.
 */
using WelmeLio.Core.Text.RuleEngine.Events;

namespace WelmeLio.Core.Text.RuleEngine.Events
{
    #region DELEGATES
    public delegate void RuleSetChangedEventHandler(object sender, RuleSetChangedEventArgs e);
    #endregion
}
