/*
 * Wraps a list storage with a per-ID in-memory cache: writes go to the wrapped storage first and
 * then to the cache, while reads are answered from the cache and fill it from storage on a miss.
 * ListStorageNamedCache adds a case-insensitive lookup by name over all cached items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelmeLio.Core.Data.Model.Interfaces.StorageList;
using WelmeLio.Core.Collections.List.Record.Interface;
using WelmeLio.Core.Data.Model.ModelDTO;
using WelmeLio.Core.Collections.Interfaces;

namespace WelmeLio.Core.Data.Model.StoreCache
{
    public partial class ListStorageCache<TID, TItem>
           : IListStorage<TID, TItem>
        where TItem : IListItem<TID>
    {

        private readonly IListStorage<TID, TItem> _listStorage;
        private bool _bAllFetched = false;
        /// <summary>
        /// A null value records an ID for which storage returned nothing, so later reads of that ID
        /// skip storage.
        /// </summary>
        private readonly Dictionary<TID, TItem?> _dictCache = [];

        public ListStorageCache(IListStorage<TID, TItem> listStorage)
        {
            _listStorage = listStorage;
        }

        public IListStorage<TID, TItem> ListStorage => _listStorage;

        /// <summary>
        /// Passes straight to the wrapped storage; the cache is not involved.
        /// </summary>
        public IDisposable EnterLargeUpdate()
        {
            return _listStorage.EnterLargeUpdate();
        }

        public IEnumerable<TItem> FetchAll()
        {
            return FetchCacheAll();
        }

        public TItem? GetItem(TID itemID)
        {
            return FetchCache(itemID);
        }

        public TItem AddItem(TItem item)
        {
            // Storage is written before the cache, so if the storage call throws the cache is left
            // as it was.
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

        #region Cache

        /// <summary>
        /// Lazy: PreFetchCacheAll runs only once enumeration starts, and cached misses are skipped.
        /// The dictionary must not change while the result is enumerated, or the enumerator throws.
        /// </summary>
        protected IEnumerable<TItem> FetchCacheAll()
        {
            PreFetchCacheAll();
            foreach (var kvItem in _dictCache)
            {
                var item = kvItem.Value;
                if (item != null)
                {
                    yield return item;
                }
            }
        }

        TItem? FetchCache(TID itemID)
        {
            if (!_dictCache.TryGetValue(itemID, out TItem? tRecord))
            {
                tRecord = _listStorage.GetItem(itemID);
                _dictCache[itemID] = tRecord;
            }

            return tRecord;
        }

        #endregion

    }

    public class ListStorageNamedCache<TID, TItem>
           : ListStorageCache<TID, TItem>
           , WelmeLio.Core.Data.Model.Interfaces.StorageList.IListStorageNamed<TID, TItem>
           , WelmeLio.Core.Data.Model.Interfaces.StorageList.IListStorage<TID, TItem>
        where TItem : IListItem<TID>, INamedItem
    {

        public ListStorageNamedCache(IListStorageNamed<TID, TItem> listStorage)
            : base(listStorage)
        { }

        /// <summary>
        /// Scans every cached item in dictionary order and returns the first whose Name matches
        /// ignoring case, or default when none does.
        /// </summary>
        public TItem? FindItem(string strName)
        {
            return FetchCacheAll().FirstOrDefault(i =>
                   string.Compare(i.Name, strName, StringComparison.OrdinalIgnoreCase) == 0);
        }

    }



}
