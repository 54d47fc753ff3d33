// ReSharper disable once CheckNamespace
namespace WelmeLio.Core.WPFGUI.Messages
{
    // Messages from a view model to show a file dialog
    public class MsgShowOpenFile
    {
        public MsgShowOpenFile()
        {
            // AddExtension, CheckFileExists and ValidateNames default to true; CheckPathExists
            // defaults to false.
            AddExtension = true;
            CheckFileExists = true;
            ValidateNames = true;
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

        // If true, allows multiple files to be chosen
        public bool Multiselect { get; set; }

        // If true shows the readonly checkbox
        public bool ShowReadOnly { get; set; }

        // If true the file is readonly
        public bool ReadOnlyChecked { get; set; }

        // If true extension is added when user omits the extension
        public bool AddExtension { get; set; }

        // If true the dialog prevents a file that doesn't exist from being chosen
        public bool CheckFileExists { get; set; }

        // If true the dialog prevents a file on a non-existant path from being chosen
        public bool CheckPathExists { get; set; }

        // If true the dialog prevents special file names from being choosen
        public bool ValidateNames { get; set; }

        // Used when multiple files are chosen
        public string[] FileNames { get; set; }

        // User choice - proceed beyond the dialog
        public bool Proceed { get; set; }
    }
}
