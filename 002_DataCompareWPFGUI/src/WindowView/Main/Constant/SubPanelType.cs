/*
 * Kinds of sub panel; None is zero and therefore the default value.
 */
namespace DataCompare.WPFGUI.WindowView.Main.Constant
{
    public enum SubPanelType
    {
        None = 0,
        DocumentProperties,
    }
}
