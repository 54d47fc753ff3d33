/*
 * Kinds of activity panel; None is zero and therefore the default.
 */
namespace DataCompare.WPFGUI.WindowView.Main.Constant
{
    public enum ActivityPanelType
    {
        None = 0,
        Map,
        Navigate,
        Search,
        Replace,
        Sort,
    }
}
