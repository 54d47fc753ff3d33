/*
 * A tree root whose nodes are TreeLeaf wrappers around TItem; it raises change and leaf-opening
 * events and bulk-loads items, merging them through an action that takes two items.
 */
using WelmeLio.Core.Collections.Tree.Record.Interface;
using System.Collections.Generic;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Data.Model.Structure;
using WelmeLio.Core.Data.Model.Structure.Events;

namespace WelmeLio.Core.Data.Model.Interfaces.StorageTree
{
    public interface ITreeRoot<TID, TItem> : ITreeNode<TreeLeaf<TID, TItem>> where TItem : ITreeItem<TID>, INamedItem
    {
        event TreeChangeEventDelegate<TID, TItem> TreeChanged;
        event TreeLeafOpeningEventDelegate<TID, TItem> TreeLeafOpening;

        void Load(IEnumerable<TItem> enumItems, System.Action<TItem, TItem> actionUpdate);
    }
}
