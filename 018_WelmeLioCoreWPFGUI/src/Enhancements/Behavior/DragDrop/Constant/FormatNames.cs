/*
 * Holds the custom clipboard format name used to tag drag-and-drop data.
 */
namespace WelmeLio.Core.WPFGUI.Enhancements.Behavior.DragDrop.Constant
{
    public class FormatNames
    {
        public const string DataSourceFormat = "VALMEMEX.DataSource";
    }
}
