/*
 * Keeps a tree root and a tree storage in step in both directions. Loading the whole tree, and
 * filling a leaf's children lazily when it opens, both run with _bListUpdating set, so the
 * TreeChanged events they cause are not written back. Edits made in the tree are written to
 * storage with _bStorageUpdating set, which makes LoadTree return at once. Both flags are cleared
 * in finally blocks, so an exception does not leave them set.
 */
using WelmeLio.Core.Collections.Tree.Record.Interface;
using WelmeLio.Core.Collections.Constant;
using WelmeLio.Core.Data.Model.Interfaces.StorageTree;
using WelmeLio.Core.Data.Model.Structure;
using WelmeLio.Core.Data.Model.Structure.Events;
using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Data.Model.StoreSync
{
    public class TreeStorageSync<TID, TItem> where TItem : ITreeItem<TID>, Core.Collections.Interfaces.INamedItem
    {
        private readonly ITreeStorage<TID, TItem> _treeStorage;
        private ITreeRoot<TID, TItem> _treeRoot;
        public bool _bListUpdating;
        public bool _bStorageUpdating;

        public TreeStorageSync(ITreeStorage<TID, TItem> treeStorage)
        {
            _treeStorage = treeStorage;
        }

        public ITreeStorage<TID, TItem> TreeStorage => _treeStorage;
        public ITreeRoot<TID, TItem> Tree
        {
            get
            {
                return _treeRoot;
            }
            set
            {
                // Assigning the same root again is a no-op, which keeps the handlers from being
                // subscribed twice. Both handlers are removed from the old root before the new one
                // is attached.
                if (!object.Equals(_treeRoot, value))
                {
                    if (_treeRoot != null)
                    {
                        _treeRoot.TreeLeafOpening -= _syncableCollection_TreeLeafOpening;
                        _treeRoot.TreeChanged -= _syncableCollection_TreeChanged;
                    }

                    _treeRoot = value;

                    if (_treeRoot != null)
                    {
                        _treeRoot.TreeLeafOpening += _syncableCollection_TreeLeafOpening;
                        _treeRoot.TreeChanged += _syncableCollection_TreeChanged;
                    }
                }
            }
        }
        /// <summary>
        /// Tree must be assigned first, because _treeRoot is used without a null check.
        /// </summary>
        public void LoadTree()
        {
            if (_bStorageUpdating)
            {
                return;
            }

            try
            {
                _bListUpdating = true;

                _treeRoot.Load(_treeStorage.FetchAll(), null);
            }
            finally
            {
                _bListUpdating = false;
            }
        }
        #region Events
        /// <summary>
        /// Children are fetched only when a leaf opens, by the opening item's ID, and added to the
        /// collection carried in args. Unlike TreeChanged, this handler does not check
        /// _bStorageUpdating.
        /// </summary>
        private void _syncableCollection_TreeLeafOpening(TreeRoot<TID, TItem> sender, TreeLeafOpeningEventEventArgs<TID, TItem> args)
        {
            try
            {
                _bListUpdating = true;

                args.LeafCollection.AddRange(_treeStorage.FetchChildren(args.Opening.ID), null);
            }
            finally
            {
                _bListUpdating = false;
            }
        }
        /// <summary>
        /// The affected item is found as args.Parent.Children[args.Index], so the leaf must be in
        /// place for Added and Changed and still present for Removing. Added also passes the
        /// parent's ID, so storage places the new item under it.
        /// </summary>
        private void _syncableCollection_TreeChanged(TreeRoot<TID, TItem> sender, TreeChangeEventEventArgs<TID, TItem> args)
        {
            if (_bListUpdating)
            {
                return;
            }

            try
            {
                _bStorageUpdating = true;

                switch (args.ChangeAction)
                {
                    case Core.Collections.Constant.CollectionChangeAction.Added:
                        _treeStorage.AddItem(args.Parent.ID, args.Parent.Children[args.Index].Item);
                        break;
                    case Core.Collections.Constant.CollectionChangeAction.Changed:
                        _treeStorage.UpdateItem(args.Parent.Children[args.Index].Item);
                        break;
                    case Core.Collections.Constant.CollectionChangeAction.Removing:
                        _treeStorage.DeleteItem(args.Parent.Children[args.Index].Item);
                        break;
                    case Core.Collections.Constant.CollectionChangeAction.Reseting:
                        // Deletes each child of the parent, not the parent itself, inside one
                        // large update; no children means no storage call.
                        if (args.Parent.Children.Count > 0)
                        {
                            using (_treeStorage.EnterLargeUpdate())
                            {
                                foreach (TreeLeaf<TID, TItem> item in args.Parent.Children)
                                {
                                    _treeStorage.DeleteItem(item.Item);
                                }
                            }
                        }
                        break;
                }
            }
            finally
            {
                _bStorageUpdating = false;
            }
        }
        #endregion
    }
}
