/*
 * Three button sizes for the control bar; the zero-value default is Large.
 */
namespace WelmeLio.Core.WPFGUI.Controls.ControlBar.Constant
{
    public enum ButtonSize
    {
        Large,
        Middle,
        Small
    }
}
