/*
 * Carries the single tree node that a StoreTreeRoot selection, begin-edit or end-edit notification
 * is about.
 */
namespace DataCompare.WPFGUI.WindowView.Main.PanelSuper.Model.Events
{
    public class FileChangeEventArgs
    {
        private readonly StoreTreeFile _tItem;

        public FileChangeEventArgs(StoreTreeFile tItem)
        {
            _tItem = tItem;
        }

        public StoreTreeFile Item
        {
            get { return _tItem; }
        }
    }
}
