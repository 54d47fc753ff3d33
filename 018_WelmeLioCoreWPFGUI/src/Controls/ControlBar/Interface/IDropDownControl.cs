using System.Windows.Controls.Primitives;

namespace WelmeLio.Core.WPFGUI.Controls.ControlBar.Interface
{
    public interface IDropDownControl
    {
        /// <summary>
        /// Gets the drop down popup.
        /// </summary>
        Popup DropDownPopup { get; }

        /// <summary>
        /// Tracks the context menu apart from the drop-down, so both states can be read separately.
        /// </summary>
        bool IsContextMenuOpened { get; set; }
        bool IsDropDownOpen { get; set; }
    }
}
