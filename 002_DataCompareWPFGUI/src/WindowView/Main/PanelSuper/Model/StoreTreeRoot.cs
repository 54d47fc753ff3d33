/*
 * The top node of a location's file tree and the hub for tree-wide state. It records the one
 * selected node and the one node being edited, and when either changes it notifies the old and the
 * new node so their IsSelected or IsEditing bindings refresh. It raises SelectedFileChanged,
 * BeginEdit and EndEdit, and relays add, delete and expand notifications from nodes beneath it as
 * FileStoreChange. Its own name is empty and never appears in node paths.
 */
using DataCompare.WPFGUI.WindowView.Main.PanelSuper.Model.Events;

namespace DataCompare.WPFGUI.WindowView.Main.PanelSuper.Model
{
    public class StoreTreeRoot : StoreTreeDirectory
    {
        private string _strTitle;

        /// <summary>
        /// The root starts with no placeholder, so expanding it raises no fetch; LocationItem
        /// requests the top level when it attaches.
        /// </summary>
        public StoreTreeRoot()
            : base()
        {

        }
        /// <summary>
        /// Display title, separate from Name, which stays empty for the root.
        /// </summary>
        public virtual string Title
        {
            get { return _strTitle; }
            set { _strTitle = value; }
        }

        #region SelectedItem

        private StoreTreeFile _fileSelected;

        private event FileChangeEventDelegate _evntSelectedFileChanged;

        public event FileChangeEventDelegate SelectedFileChanged
        {
            add { _evntSelectedFileChanged += value; }
            remove { _evntSelectedFileChanged -= value; }
        }

        /// <summary>
        /// Receives the new selection, which is null when the selection was cleared.
        /// </summary>
        protected virtual void OnSelectedFileChanged(StoreTreeFile item)
        {
            if (_evntSelectedFileChanged != null)
            {
                _evntSelectedFileChanged(this, new FileChangeEventArgs(item));
            }
        }

        #endregion 

        #region Begin & End editing

        private StoreTreeFile _treeItemEditing;

        private event FileChangeEventDelegate _evntBeginEdit;

        public event FileChangeEventDelegate BeginEdit
        {
            add { _evntBeginEdit += value; }
            remove { _evntBeginEdit -= value; }
        }

        protected virtual void OnBeginEdit(StoreTreeFile item)
        {
            if (_evntBeginEdit != null)
            {
                _evntBeginEdit(this, new FileChangeEventArgs(item));
            }
        }

        private event FileChangeEventDelegate _evntEndEdit;

        public event FileChangeEventDelegate EndEdit
        {
            add { _evntEndEdit += value; }
            remove { _evntEndEdit -= value; }
        }

        protected virtual void OnEndEdit(StoreTreeFile item)
        {
            if (_evntEndEdit != null)
            {
                _evntEndEdit(this, new FileChangeEventArgs(item));
            }
        }
        #endregion 

        #region File Added or Removed

        private event FileStoreChangeEventDelegate _evntFileStoreChange;

        public event FileStoreChangeEventDelegate FileStoreChange
        {
            add { _evntFileStoreChange += value; }
            remove { _evntFileStoreChange -= value; }
        }

        /// <summary>
        /// The two overloads differ only in whether a name travels with the change; the shorter one
        /// leaves Name empty.
        /// </summary>
        protected internal virtual void OnFileStoreChange(FileStoreChangeEventArgs.Action actChange,
                                                            StoreTreeFile fileChanged)
        {
            if (_evntFileStoreChange != null)
            {
                _evntFileStoreChange(this, new FileStoreChangeEventArgs(actChange, fileChanged));
            }
        }

        protected internal virtual void OnFileStoreChange(FileStoreChangeEventArgs.Action actChange, string strName,
                                                            StoreTreeFile fileChanged)
        {
            if (_evntFileStoreChange != null)
            {
                _evntFileStoreChange(this, new FileStoreChangeEventArgs(actChange, strName, fileChanged));
            }
        }
        #endregion

        /// <summary>
        /// Ends the current edit, if there is one, by clearing IsEditing on that node, which goes
        /// through SetEditingItem and raises EndEdit. Returns whether an edit was active.
        /// </summary>
        public bool StopEdit()
        {
            if (_treeItemEditing != null)
            {
                _treeItemEditing.IsEditing = false;
                return true;
            }
            return false;
        }

        internal bool IsItemSelected(StoreTreeFile fileSelected)
        {
            return _fileSelected == fileSelected;
        }

        /// <summary>
        /// Setting the item that is already selected does nothing. The field is updated before
        /// either node is notified, so both nodes' IsSelected getters already read the new state.
        /// </summary>
        internal void SetSelectedItem(StoreTreeFile fileSelected)
        {
            if (_fileSelected != fileSelected)
            {
                StoreTreeFile fileOld = _fileSelected;
                _fileSelected = fileSelected;
                if (fileOld != null)
                {
                    fileOld.NotifyIsSelectedChanged();
                }
                if (_fileSelected != null)
                {
                    _fileSelected.NotifyIsSelectedChanged();
                }
                OnSelectedFileChanged(_fileSelected);
            }
        }

        internal bool IsItemEditing(StoreTreeFile treeItemEditing)
        {
            return _treeItemEditing == treeItemEditing;
        }

        /// <summary>
        /// Switching straight from one item to another ends the old edit before beginning the new
        /// one. Going from A to B raises EndEdit(A), then A's IsEditing notification, then
        /// BeginEdit(B), then B's notification.
        /// </summary>
        internal void SetEditingItem(StoreTreeFile treeItemEditing)
        {
            if (_treeItemEditing != treeItemEditing)
            {
                StoreTreeFile fileOld = _treeItemEditing;
                _treeItemEditing = treeItemEditing;
                if (fileOld != null)
                {
                    OnEndEdit(fileOld);
                    fileOld.NotifyIsEditingChanged();
                }
                if (_treeItemEditing != null)
                {
                    OnBeginEdit(_treeItemEditing);
                    _treeItemEditing.NotifyIsEditingChanged();
                }
            }
        }
    }
}
