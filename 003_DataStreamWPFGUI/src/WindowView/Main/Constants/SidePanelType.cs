/*
 * Side panel choices for the main window; Preview is listed first, so it, not None, is the default
 * value.
 */
namespace DataStream.WPFGUI.WindowView.Main.Constants
{
    public enum SidePanelType
    {
        Preview,
        None,

    }
}
