/*
 * Carries the file path of a selection change; StoreTreeRoot passes the newly selected path, which
 * may be null.
 */
namespace DataStream.WPFGUI.WindowView.Main.PanelSuper.Model.Events
{
    public class FileChangeEventArgs : System.EventArgs
    {
        private readonly string _filePath;

        public FileChangeEventArgs(string filePath)
        {
            _filePath = filePath;
        }

        public string FilePath => _filePath;
    }
}
