using WelmeLio.Core.Collections.Tree.Record.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Data.Model.Interfaces.StorageTree;

namespace WelmeLio.Core.Data.Model.StoreCache
{
    /// <summary>
    /// Read-through and write-through cache over another tree store. Lookups are served from a
    /// dictionary keyed by ID, and writes go to the store first, then to the cache.
    /// </summary>
    public class TreeStorageCache<TID, TItem> : ITreeStorage<TID, TItem> where TItem : ITreeItem<TID>, INamedItem
    {
        private readonly ITreeStorage<TID, TItem> _treeStorage;
        private readonly Dictionary<TID, TItem> _dictCache = new Dictionary<TID, TItem>();
        /// <summary>
        /// Set once the full fetch has run, so the store's FetchAll is called once per cache
        /// instance, or again if that enumeration threw.
        /// </summary>
        private bool _bAllFetched;

        public TreeStorageCache(ITreeStorage<TID, TItem> treeStorage)
        {
            _treeStorage = treeStorage;
        }

        public ITreeStorage<TID, TItem> TreeStorage => _treeStorage;

        /// <summary>
        /// Passed straight to the wrapped store; the cache itself keeps no batching state.
        /// </summary>
        public IDisposable EnterLargeUpdate()
        {
            return _treeStorage.EnterLargeUpdate();
        }

        public IEnumerable<TItem> FetchAll()
        {
            return FetchCacheAll();
        }

        public TItem GetItem(TID itemID)
        {
            //This guarantees that a specific item is in the cache.
            return FetchCache(itemID);
        }

        public TItem GetParent(TID itemID)
        {
            //We have to request this child item because FetchCache() makes sure
            //it's in the cache so we can retrieve the parent from there.
            TItem itmChild = FetchCache(itemID);
            // Reaching the root relies on its ParentID resolving to a null item, which is then
            // cached as null.
            return (itmChild != null) ? FetchCache(itmChild.ParentID) : default(TItem);
        }

        public TItem GetChild(TID parentID, string strChildName)
        {
            // Names match ignoring case, so two siblings that differ only in case return whichever
            // the dictionary yields first.
            return FetchCacheAll().FirstOrDefault(f => (f.ParentID.Equals(parentID) && (string.Compare(f.Name, strChildName, StringComparison.OrdinalIgnoreCase) == 0)));
        }

        public IEnumerable<TItem> FetchChildren(TID parentID)
        {
            // Deferred: the filter runs on each enumeration and loads the whole store on first
            // use.
            return FetchCacheAll().Where(f => f.ParentID.Equals(parentID));
        }

        public IEnumerable<TItem> FetchPath(TID itemID)
        {
            Stack<TItem> stkPath = new Stack<TItem>();

            //Walk up the tree, collecting all the items along the way.
            TItem itmStep = FetchCache(itemID);
            // Stops at the first ID that resolves to null. A cycle in ParentID values would never
            // end.
            while (itmStep != null)
            {
                stkPath.Push(itmStep);
                itmStep = FetchCache(itmStep.ParentID);
            }

            //Return them back in the forward order.
            while (stkPath.Count > 0)
            {
                // Yields root first, e.g. a path root, a, b comes out in that order for item b.
                yield return stkPath.Pop();
            }
        }

        public TItem AddItem(TID parentID, TItem item)
        {
            // Store first, so a failing store call leaves the cache unchanged.
            _treeStorage.AddItem(parentID, item);

            //Put it in the cache.
            return UpdateCache(item);
        }

        public TItem UpdateItem(TItem item)
        {
            _treeStorage.UpdateItem(item);

            //Put it in the cache.
            return UpdateCache(item);
        }

        public void DeleteItem(TItem item)
        {
            // Removing the entry, rather than caching null, means a later GetItem asks the store
            // again.
            _treeStorage.DeleteItem(item);

            //Remove it from the cache.
            DeleteCache(item);
        }

        private IEnumerable<TItem> FetchCacheAll()
        {
            PreFetchCacheAll();

            // Null entries come from IDs looked up singly that the store did not return.
            foreach (TItem itmInCache in _dictCache.Values.Where(item => (item != null)))
            {
                //Missing items are cached as null, so they are skipped here.
                yield return itmInCache;
            }
        }

        /// <summary>
        /// Uses the TID as a dictionary key, so a null ID throws.
        /// </summary>
        private TItem FetchCache(TID itemID)
        {
            TItem itm;
            if (!_dictCache.TryGetValue(itemID, out itm))
            {
                //We didn't have this version, so we fetch it.
                //It might be null, but cache that, to protect us against subsequent requests.
                itm = _treeStorage.GetItem(itemID);

                //Keep track of the returned item even if null to avoid fetching again.
                _dictCache[itemID] = itm;
            }

            return itm;
        }

        private TItem UpdateCache(TItem item)
        {
            // Overwrites any cached null for this ID.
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
                // Replaces entries already fetched singly, so the full-fetch versions win.
                foreach (TItem itmFull in _treeStorage.FetchAll())
                {
                    //All items in the FetchAll() call will be cached.
                    _dictCache[itmFull.ID] = itmFull;
                }

                //We only ever do it once.
                _bAllFetched = true;
            }
        }
    }
}
