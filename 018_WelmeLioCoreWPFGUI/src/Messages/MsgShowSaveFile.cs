// ReSharper disable once CheckNamespace
namespace WelmeLio.Core.WPFGUI.Messages
{
    // Messages from a view model to show a file save dialog
    public class MsgShowSaveFile
    {
        public MsgShowSaveFile()
        {
            AddExtension = true;
        }

        // Optional title for the dialog
        public string Title { get; set; }

        // Initial file name
        public string FileName { get; set; }

        // Initial directory
        public string InitialDirectory { get; set; }

        // File filter string
        public string Filter { get; set; }

        // Index of the selected filter
        public int FilterIndex { get; set; }

        // Default extension to use when file has none
        public string DefaultExt { get; set; } = null;

        // If true the dialog prevents non-existant file names being choosen
        public bool CreatePrompt { get; set; }

        // If true the dialog prevents existing file names being choosen
        public bool OverwritePrompt { get; set; }

        // If true extension is added when user omits the extension
        public bool AddExtension { get; set; }

        // If true the dialog prevents a file that doesn't exist from being chosen
        public bool CheckFileExists { get; set; }

        // If true the dialog prevents a file on a non-existant path from being chosen
        public bool CheckPathExists { get; set; }

        // User choice - proceed beyond the dialog
        public bool Proceed { get; set; }
    }
}
