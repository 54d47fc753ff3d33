/*
 * Top node of a source container's tree, holding the one selected item for the whole tree.
 * SetSelectedItem ignores the item that is already selected. Otherwise it stores the new item, has
 * the old and new items raise IsSelected changes, and then raises SelectedFileChanged with the new
 * item or null.
 */
using DataStream.WPFGUI.WindowView.Main.PanelSub.Model.Source.Events;

namespace DataStream.WPFGUI.WindowView.Main.PanelSub.Model.Source
{
    /// <summary>
    /// The top of a source container's tree; it keeps the one selected item.
    /// </summary>
    public class ProfileTreeRoot : ProfileTreeDirectory
    {
        private readonly SourceContainerItem _containerItem;
        private ProfileTreeItem _fileSelected;

        protected internal ProfileTreeRoot(SourceContainerItem containerItem) : base(string.Empty)
        {
            _containerItem = containerItem;
        }

        internal SourceContainerItem Owner => _containerItem;

        public event ProfileChangeEventDelegate SelectedFileChanged;

        protected virtual void OnSelectedFileChanged(ProfileTreeItem item)
        {
            SelectedFileChanged?.Invoke(this, new ProfileChangeEventArgs(item));
        }

        internal bool IsItemSelected(ProfileTreeItem fileSelected)
        {
            return _fileSelected == fileSelected;
        }

        internal void SetSelectedItem(ProfileTreeItem fileSelected)
        {
            if (_fileSelected != fileSelected)
            {
                var pPrevFile = _fileSelected;
                _fileSelected = fileSelected;
                // The field is set before these notifications, so each item's IsSelected getter
                // already reads the new state.
                pPrevFile?.NotifyIsSelectedChanged();
                _fileSelected?.NotifyIsSelectedChanged();
                OnSelectedFileChanged(_fileSelected);
            }
        }
    }
}
