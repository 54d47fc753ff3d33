/*
 * Delegate signature for handlers that receive a sender and DismissPopupEventArgs.
 */
namespace WelmeLio.Core.WPFGUI.Controls.ControlBar.Service
{
    public delegate void DismissPopupEventHandler(object sender, DismissPopupEventArgs e);
}
