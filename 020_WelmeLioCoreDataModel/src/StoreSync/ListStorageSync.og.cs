/*
 * Keeps an observable collection and a list storage in step in both directions. LoadList copies
 * storage into the collection while _bListUpdating is set, so the change events this causes are
 * ignored. Collection events are written to storage while _bStorageUpdating is set, so a LoadList
 * during that write returns at once. Both flags are cleared in finally blocks, so an exception
 * does not leave syncing blocked.
 */
using WelmeLio.Core.Collections.List.Record.Interface;
using WelmeLio.Core.Collections.Constant;
using WelmeLio.Core.Collections.Events;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Data.Model.Interfaces.StorageList;
using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Data.Model.StoreSync
{
    public class ListStorageSync<TID, TItem> where TItem : IListItem<TID>
    {
        private readonly IListStorage<TID, TItem> _listStorage;
        private IObservableCollectionIndexed<TItem> _observableCollection;
        /// <summary>
        /// Null when the assigned collection does not implement IListCollectionSync. LoadList then
        /// does nothing, while collection events still reach storage.
        /// </summary>
        private IListCollectionSync<TID, TItem> _listSyncCollection;
        public bool _bListUpdating;
        public bool _bStorageUpdating;

        public ListStorageSync(IListStorage<TID, TItem> listStorage)
        {
            _listStorage = listStorage;
        }

        public IListStorage<TID, TItem> Storage => _listStorage;
        public IObservableCollectionIndexed<TItem> List
        {
            get
            {
                return _observableCollection;
            }
            set
            {
                // Assigning the same collection again is a no-op, which keeps the handler from
                // being subscribed twice. The old collection's handler is removed before
                // switching.
                if (!object.Equals(_observableCollection, value))
                {
                    if (_observableCollection != null)
                    {
                        _observableCollection.CollectionChanged -= _syncableCollection_CollectionChanged;
                    }

                    _observableCollection = value;
                    _listSyncCollection = value as IListCollectionSync<TID, TItem>;

                    if (_observableCollection != null)
                    {
                        _observableCollection.CollectionChanged += _syncableCollection_CollectionChanged;
                    }
                }
            }
        }
        public void LoadList()
        {
            if (_bStorageUpdating || _listSyncCollection == null)
            {
                return;
            }

            try
            {
                _bListUpdating = true;

                _listSyncCollection.Update(_listStorage.FetchAll(), null);
            }
            finally
            {
                _bListUpdating = false;
            }
        }
        #region Events
        /// <summary>
        /// Maps each collection action to one storage call and reads the item from sender at
        /// args.Index. For Added and Changed the item must already be in place, and for Removing it
        /// must still be there. Any other action is ignored.
        /// </summary>
        private void _syncableCollection_CollectionChanged(IObservableCollectionIndexed<TItem> sender, CollectionChangeEventIndexedEventArgs<TItem> args)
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
                    case CollectionChangeAction.Added:
                        _listStorage.AddItem(sender[args.Index]);
                        break;
                    case CollectionChangeAction.Changed:
                        _listStorage.UpdateItem(sender[args.Index]);
                        break;
                    case CollectionChangeAction.Removing:
                        _listStorage.DeleteItem(sender[args.Index]);
                        break;
                    case CollectionChangeAction.Reseting:
                        // Deletes every item the sender holds when the event is raised, inside one
                        // large update; an empty collection makes no storage call.
                        if (sender.Count > 0)
                        {
                            using (_listStorage.EnterLargeUpdate())
                            {
                                foreach (TItem item in sender)
                                {
                                    _listStorage.DeleteItem(item);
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
