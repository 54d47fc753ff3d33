/*
 * Adds name lookup to ListStorageCache by scanning the cached items, so the first FindItem
 * triggers the one-time full load.
 */
using WelmeLio.Core.Collections.List.Record.Interface;
using WelmeLio.Core.Data.Model.Interfaces.StorageList;
using WelmeLio.Core.Collections.Interfaces;
using System;
using System.Linq;

namespace WelmeLio.Core.Data.Model.StoreCache
{
    public class ListStorageNamedCache<TID, TItem>
        : ListStorageCache<TID, TItem>, IListStorageNamed<TID, TItem> where TItem : IListItem<TID>, INamedItem
    {
        public ListStorageNamedCache(IListStorageNamed<TID, TItem> listStorage) : base(listStorage)
        {
        }

        #region IListStorageNamed<TID, TItem>
        /// <summary>
        /// Uses a case-insensitive ordinal match and returns the first hit in dictionary order, or
        /// default when nothing matches.
        /// </summary>
        public TItem FindItem(string strName)
        {
            return FetchCacheAll().FirstOrDefault(i => string.Compare(i.Name, strName, StringComparison.OrdinalIgnoreCase) == 0);
        }
        #endregion
    }
}
