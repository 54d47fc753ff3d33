/*
 * Super panel choices for the main window; None is listed first, so it is the default value.
 */
namespace DataStream.WPFGUI.WindowView.Main.Constants
{
    public enum SuperPanelType
    {
        None,


        Navigation,
    }
}
