/*
 * Top of one container's output tree; it links back to its TargetContainerItem and holds the
 * single selected item for the whole tree. SetSelectedItem stores the new selection before
 * notifying the old and new items, because their IsSelected getters ask this root. The event fires
 * last, carrying null when the selection is cleared, and nothing fires when the same item is set
 * again.
 */
using DataStream.WPFGUI.WindowView.Main.PanelSub.Model.Target.Events;

namespace DataStream.WPFGUI.WindowView.Main.PanelSub.Model.Target
{
    public class OutputTreeRoot : OutputTreeDirectory
    {
        private readonly TargetContainerItem _containerItem;

        private OutputTreeItem _fileSelected;

        protected internal OutputTreeRoot(TargetContainerItem containerItem) : base(string.Empty)
        {
            _containerItem = containerItem;
        }

        internal TargetContainerItem Owner => _containerItem;

        public event OutputChangeEventDelegate SelectedFileChanged;
        protected virtual void OnSelectedFileChanged(OutputTreeItem item)
        {
            SelectedFileChanged?.Invoke(this, new OutputChangeEventArgs(item));
        }

        internal bool IsItemSelected(OutputTreeItem fileSelected)
        {
            return _fileSelected == fileSelected;
        }

        internal void SetSelectedItem(OutputTreeItem fileSelected)
        {
            if(_fileSelected != fileSelected)
            {
                var pPrevFile = _fileSelected;
                _fileSelected = fileSelected;
                pPrevFile?.NotifyIsSelectedChanged();
                _fileSelected?.NotifyIsSelectedChanged();
                OnSelectedFileChanged(_fileSelected);
            }
        }
    }
}
