/*
 * Two kinds of document panel; Home comes first, so it is the default.
 */
namespace DataCompare.WPFGUI.WindowView.Main.Page.Shared.Constant
{
    public enum DocumentPanelType
    {
        Home,
        Document,
    }
}
