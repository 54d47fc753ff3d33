/*
 * Carries one tree item model as an IParameter message payload. TModel must implement ITreeNode of
 * itself, and the item is assigned once in the constructor.
 */
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.MVVM.ViewModel;

namespace WelmeLio.Core.MVVM.Messages
{
    public class MsgTreeItemSelectedChanged<TModel> : IParameter where TModel : ITreeNode<TModel>
    {
        public MsgTreeItemSelectedChanged(TreeItemModel<TModel> treeItem)
        {
            TreeNodeModel = treeItem;
        }

        public TreeItemModel<TModel> TreeNodeModel { get; private set; }
    }
}
