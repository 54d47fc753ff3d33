/*
 * Immutable description of one tree change: the action, the parent leaf whose Children changed,
 * and a position within those children. Readers resolve the affected leaf as
 * Parent.Children[Index], so Index counts within that parent's children and not across the whole
 * tree.
 */
using WelmeLio.Core.Collections.Tree.Record.Interface;
using WelmeLio.Core.Collections.Constant;
using WelmeLio.Core.Data.Model.Interfaces.StorageTree;
using WelmeLio.Core.Collections.Events;

namespace WelmeLio.Core.Data.Model.Structure.Events
{
    public class TreeChangeEventEventArgs<TID, TItem> where TItem : ITreeItem<TID>, Core.Collections.Interfaces.INamedItem
    {
        #region *Object
        private readonly CollectionChangeAction _collectionChangeAction;
        private readonly TreeLeaf<TID, TItem> _treeLeafParent;
        private readonly int _intIndex;

        public TreeChangeEventEventArgs(CollectionChangeAction collectionChangeAction, TreeLeaf<TID, TItem> treeLeafParent, int intIndex)
        {
            _collectionChangeAction = collectionChangeAction;
            _treeLeafParent = treeLeafParent;
            _intIndex = intIndex;
        }

        public CollectionChangeAction ChangeAction => _collectionChangeAction;
        public TreeLeaf<TID, TItem> Parent => _treeLeafParent;
        public int Index => _intIndex;
        #endregion
    }
}
