/*
 * Carries a file path together with whether that file was added, changed or deleted; both values
 * are fixed at construction.
 */
namespace DataStream.WPFGUI.WindowView.Main.PanelSuper.Model.Events
{
    public class FileStoreChangeEventArgs : System.EventArgs
    {
        public enum Action
        {
            Added,
            Changed,
            Deleted
        }

        public FileStoreChangeEventArgs(Action change, string filePath)
        {
            Change = change;
            FilePath = filePath;
        }

        public Action Change { get; }

        public string FilePath { get; }
    }
}
