/*
 * Wraps another IListStorage and keeps a dictionary of items by ID in front of it. Reads are
 * served from the dictionary, which is filled on a miss or, for FetchAll, by loading the whole
 * store once. Writes go to the wrapped storage first and only then update the dictionary, so an
 * exception from storage leaves the cache unchanged.
 */
using WelmeLio.Core.Collections.List.Record.Interface;
using WelmeLio.Core.Data.Model.Interfaces.StorageList;
using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Data.Model.StoreCache
{
    public class ListStorageCache<TID, TItem> : IListStorage<TID, TItem> where TItem : IListItem<TID>
    {
        private readonly IListStorage<TID, TItem> _listStorage;
        /// <summary>
        /// True once the whole store has been read into _dictCache; after that, FetchAll reads only
        /// the dictionary.
        /// </summary>
        private bool _bAllFetched;
        private readonly Dictionary<TID, TItem> _dictCache = new Dictionary<TID, TItem>();

        public ListStorageCache(IListStorage<TID, TItem> listStorage)
        {
            _listStorage = listStorage;
        }

        #region IListStorage<TID, TItem>
        public IListStorage<TID, TItem> ListStorage => _listStorage;

        public IDisposable EnterLargeUpdate()
        {
            return _listStorage.EnterLargeUpdate();
        }
        public IEnumerable<TItem> FetchAll()
        {
            return FetchCacheAll();
        }
        public TItem GetItem(TID itemID)
        {
            return FetchCache(itemID);
        }
        /// <summary>
        /// Returns the item passed in; the wrapped AddItem's return value is not used.
        /// </summary>
        public TItem AddItem(TItem item)
        {
            _listStorage.AddItem(item);
            return UpdateCache(item);
        }
        public TItem UpdateItem(TItem item)
        {
            _listStorage.UpdateItem(item);
            return UpdateCache(item);
        }
        public void DeleteItem(TItem item)
        {
            _listStorage.DeleteItem(item);
            DeleteCache(item);
        }
        #endregion
        #region Cache
        /// <summary>
        /// This is an iterator, so the full load runs on first enumeration, not when the method is
        /// called. Null entries, which FetchCache may store after a lookup that returned null, are
        /// skipped.
        /// </summary>
        protected IEnumerable<TItem> FetchCacheAll()
        {
            PreFetchCacheAll();

            foreach (KeyValuePair<TID, TItem> kvp in _dictCache)
            {
                if (kvp.Value != null)
                {
                    yield return kvp.Value;
                }
            }
        }
        private TItem FetchCache(TID itemID)
        {
            // The result is stored even when it is null, so a later GetItem for the same ID does
            // not query storage again.
            if (!_dictCache.TryGetValue(itemID, out TItem item))
            {
                item = _listStorage.GetItem(itemID);
                _dictCache[itemID] = item;
            }
            return item;
        }
        private TItem UpdateCache(TItem item)
        {
            _dictCache[item.ID] = item;
            return item;
        }
        private void DeleteCache(TItem item)
        {
            _dictCache.Remove(item.ID);
        }
        private void PreFetchCacheAll()
        {
            if (!_bAllFetched)
            {
                // Entries already in the dictionary are overwritten with the storage's version.
                foreach (TItem item in _listStorage.FetchAll())
                {
                    _dictCache[item.ID] = item;
                }

                // Set after the fetch, so if the fetch throws, the next full fetch tries again.
                _bAllFetched = true;
            }
        }
        #endregion
    }
}
