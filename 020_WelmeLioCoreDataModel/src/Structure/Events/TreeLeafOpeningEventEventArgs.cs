/*
 * Immutable event data for a leaf that is being opened: the leaf itself and the collection that
 * receives its children. A handler fills LeafCollection, as TreeStorageSync does with children
 * fetched by the opening item's ID.
 */
using WelmeLio.Core.Collections.Tree.Record.Interface;
using WelmeLio.Core.Data.Model.Interfaces.StorageTree;
using System;

namespace WelmeLio.Core.Data.Model.Structure.Events
{
    public class TreeLeafOpeningEventEventArgs<TID, TItem> where TItem : ITreeItem<TID>, Core.Collections.Interfaces.INamedItem
    {
        #region *Object
        private readonly TreeLeaf<TID, TItem> _treeLeafOpening;
        private readonly TreeLeafCollection<TID, TItem> _leafCollection;

        public TreeLeafOpeningEventEventArgs(TreeLeaf<TID, TItem> treeLeafOpening, TreeLeafCollection<TID, TItem> leafCollection)
        {
            _treeLeafOpening = treeLeafOpening;
            _leafCollection = leafCollection;
        }

        public TreeLeaf<TID, TItem> Opening => _treeLeafOpening;
        public TreeLeafCollection<TID, TItem> LeafCollection => _leafCollection;
        #endregion
    }
}
