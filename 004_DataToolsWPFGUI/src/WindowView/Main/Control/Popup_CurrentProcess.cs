using System.Windows.Controls.Primitives;

namespace DataTools.WPFGUI.WindowView.Main.Control
{
    /// <summary>
    /// Popup listing the operations being processed; placed by the main window.
    /// </summary>
    public class Popup_CurrentProcess : Popup
    {
    }
}
