/*
 * Two dismissal modes for popups; the zero-value default is Always.
 */
namespace WelmeLio.Core.WPFGUI.Controls.ControlBar.Service
{
    public enum DismissPopupMode
    {
        Always,
        MouseNotOver
    }
}
