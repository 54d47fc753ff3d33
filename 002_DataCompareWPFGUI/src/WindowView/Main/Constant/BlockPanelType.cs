/*
 * Kinds of navigation block panel; None is zero and therefore the default.
 */
namespace DataCompare.WPFGUI.WindowView.Main.Constant
{
    public enum BlockPanelType
    {
        None = 0,
        CellNavigateX,
        CellNavigateXY,
        ColumnNavigate,
        RowNavigate,
    }
}
