/*
 * Event data for changes in the file tree: the kind of change, the affected node and an optional
 * name. StoreTreeRoot relays adds, deletes and expand requests with it, and LocationItem acts only
 * on Expanding, which starts a fetch of that folder's children.
 */
using System;

namespace DataCompare.WPFGUI.WindowView.Main.PanelSuper.Model.Events
{
    public class FileStoreChangeEventArgs : EventArgs
    {
        public enum Action
        {
            Added,
            Changeing,
            Changed,
            Deleting,
            Deleted,
            Expanding,
        }

        private readonly Action _actChange;
        private readonly string _strName;
        private readonly StoreTreeFile _fileChanged;

        /// <summary>
        /// Without a name argument, Name is the empty string rather than null.
        /// </summary>
        public FileStoreChangeEventArgs(Action actChange, StoreTreeFile fileChanged)
            :
            this(actChange, string.Empty, fileChanged)
        { }

        public FileStoreChangeEventArgs(Action actChange, string strName, StoreTreeFile fileChanged)
        {
            _actChange = actChange;
            _fileChanged = fileChanged;
            _strName = strName;
        }

        public Action Change { get { return _actChange; } }
        public StoreTreeFile File { get { return _fileChanged; } }
        public string Name { get { return _strName; } }
    }
}
