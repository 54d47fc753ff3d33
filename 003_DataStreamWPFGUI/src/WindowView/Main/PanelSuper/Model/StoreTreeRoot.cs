using DataStream.WPFGUI.WindowView.Main.PanelSuper.Model.Events;
using WelmeLio.Core.Common;

namespace DataStream.WPFGUI.WindowView.Main.PanelSuper.Model
{
    /// <summary>
    /// A folder opened in the navigation panel: and the file selected in it.
    /// </summary>
    public class StoreTreeRoot : NotificationObject
    {
        private readonly string _rootPath;
        private string _selectedFile;

        public StoreTreeRoot(string rootPath)
        {
            _rootPath = rootPath;
        }

        public event FileChangeEventDelegate SelectedFileChanged;

        public string RootPath => _rootPath;

        public string SelectedFile
        {
            get => _selectedFile;
            set
            {
                if (SetAndNotify(ref _selectedFile, value))
                    SelectedFileChanged?.Invoke(this, new FileChangeEventArgs(value));
            }
        }
    }
}
