/*
 * Carries the output tree item whose selection changed, or null when the selection was cleared.
 */
namespace DataStream.WPFGUI.WindowView.Main.PanelSub.Model.Target.Events
{
    public class OutputChangeEventArgs
    {
        private readonly OutputTreeItem _tItem;

        public OutputChangeEventArgs(OutputTreeItem tItem)
        {
            _tItem = tItem;
        }

        public OutputTreeItem Item => _tItem;
    }
}
