using System;
using System.IO;
using System.Linq;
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
        private readonly FileInfo[] _files;

        public StoreTreeRoot(string rootPath)
        {
            _rootPath = rootPath;
            _files = new DirectoryInfo(rootPath).GetFiles().OrderBy(file => file.Name, StringComparer.CurrentCultureIgnoreCase).ToArray();
        }

        public event FileChangeEventDelegate SelectedFileChanged;

        public string RootPath => _rootPath;

        /// <summary>
        /// The files of the folder, by name.
        /// </summary>
        public FileInfo[] Files => _files;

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
