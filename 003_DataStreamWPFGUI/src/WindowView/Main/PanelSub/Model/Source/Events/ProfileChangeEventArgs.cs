/*
 * Carries the profile tree item for a change; ProfileTreeRoot passes the newly selected item,
 * which may be null.
 */
namespace DataStream.WPFGUI.WindowView.Main.PanelSub.Model.Source.Events
{
    public class ProfileChangeEventArgs : System.EventArgs
    {
        private readonly ProfileTreeItem _tItem;

        public ProfileChangeEventArgs(ProfileTreeItem tItem)
        {
            _tItem = tItem;
        }

        public ProfileTreeItem Item => _tItem;
    }
}
