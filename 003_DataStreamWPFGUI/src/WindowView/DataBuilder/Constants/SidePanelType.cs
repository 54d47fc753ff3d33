/*
 * Side panel choices for the data builder view; CellChange is listed first, so it is the enum's
 * default value.
 */
namespace DataStream.WPFGUI.WindowView.DataBuilder.Constants
{
    public enum SidePanelType
    {
        CellChange,
        None,

    }
}
