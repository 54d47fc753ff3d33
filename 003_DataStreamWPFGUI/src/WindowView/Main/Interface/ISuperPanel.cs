/*
 * Declares an empty interface that PanelNavigationModel implements without adding any members.
 */
namespace DataStream.WPFGUI.WindowView.Main.Interface
{
    public interface ISuperPanel
    {
    }
}
