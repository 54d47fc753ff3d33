/*
 * Kinds of super panel; None is zero and therefore the default value.
 */
namespace DataCompare.WPFGUI.WindowView.Main.Constant
{
    public enum SuperPanelType
    {
        None = 0,
        Navigation,
    }
}
