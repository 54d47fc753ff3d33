/*
 * Puts a per-ID in-memory cache in front of a tree storage: writes go to storage first and then to
 * the cache, and reads fill the cache from storage on a miss. Parent, child and path queries are
 * all answered through the cache, parents by following ParentID and children by scanning every
 * cached item.
 */
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Collections.Tree.Record.Interface;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelmeLio.Core.Data.Model.StoreCache
{
    public partial class TreeStorageCache<TID, TItem>
           : ITreeStorage<TID, TItem>
        where TItem : ITreeItem<TID>, INamedItem
    {

        private readonly ITreeStorage<TID, TItem> _treeStorage;
        private bool _bAllFetched = false;
        private readonly Dictionary<TID, TItem?> _dictCache = [];

        public TreeStorageCache(ITreeStorage<TID, TItem> treeStorage)
        {
            _treeStorage = treeStorage;
        }

        public ITreeStorage<TID, TItem> TreeStorage => _treeStorage;

        public IDisposable EnterLargeUpdate()
        {
            return _treeStorage.EnterLargeUpdate();
        }

        public IEnumerable<TItem> FetchAll()
        {
            return FetchCacheAll();
        }

        public TItem? GetItem(TID itemID)
        {
            return FetchCache(itemID);
        }

        /// <summary>
        /// Two cache lookups, the item and then its ParentID; returns default if the item itself is
        /// not found.
        /// </summary>
        public TItem? GetParent(TID itemID)
        {
            TItem? tItem = FetchCache(itemID);
            if (tItem != null) return FetchCache(tItem.ParentID);
            return default;
        }

        /// <summary>
        /// First item whose ParentID equals parentID and whose Name matches ignoring case, after
        /// loading all items through PreFetchCacheAll.
        /// </summary>
        public TItem? GetChild(TID parentID, string strChildName)
        {
            return FetchCacheAll().FirstOrDefault(f =>
                   f.ParentID!.Equals(parentID)
                && (string.Compare(f.Name, strChildName, StringComparison.OrdinalIgnoreCase) == 0));
        }

        public IEnumerable<TItem> FetchChildren(TID parentID)
        {
            return FetchCacheAll().Where(f =>
                   f.ParentID!.Equals(parentID));
        }

        /// <summary>
        /// Walks up through ParentID until a lookup gives null, then yields top-down: for C under B
        /// under A it pushes C, B, A and yields A, B, C. Nothing is fetched until enumeration
        /// starts.
        /// </summary>
        public IEnumerable<TItem> FetchPath(TID itemID)
        {
            Stack<TItem> stkPath = new Stack<TItem>();
            TItem? tItem = FetchCache(itemID);
            while (tItem != null)
            {
                stkPath.Push(tItem);
                tItem = FetchCache(tItem.ParentID);
            }
            while (stkPath.Count > 0)
            {
                yield return stkPath.Pop();
            }
        }

        public TItem AddItem(TID parentID, TItem item)
        {
            // Storage is written first; the cache is updated only after that call returns.
            _treeStorage.AddItem(parentID, item);
            return UpdateCache(item);
        }

        public TItem UpdateItem(TItem item)
        {
            _treeStorage.UpdateItem(item);
            return UpdateCache(item);
        }

        public void DeleteItem(TItem item)
        {
            _treeStorage.DeleteItem(item);
            DeleteCache(item);
        }

        #region Cache

        /// <summary>
        /// Skips cached misses; the dictionary must not change while this is enumerated.
        /// </summary>
        IEnumerable<TItem> FetchCacheAll()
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
            // Misses are stored too, null included, so storage is asked once per ID while that
            // entry stays in the dictionary.
            if (!_dictCache.TryGetValue(itemID, out TItem? tRecord))
            {
                tRecord = _treeStorage.GetItem(itemID);
                _dictCache[itemID] = tRecord;
            }

            return tRecord;
        }


        #endregion

    }

}
