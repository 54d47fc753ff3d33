/*
 * A list keyed by TID with single-item find, add and remove, a bulk Load, an Update that merges
 * through an action taking two items, and removal driven by a set of IDs.
 */
using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Data.Model.Interfaces.StorageList
{
    public interface IListCollectionSync<TID, TItem> where TItem : IListItem<TID>
    {
        TItem Find(TID id);

        int Add(TItem item);
        bool Remove(TID id);
        bool Clear();

        bool Load(IEnumerable<TItem> enumItems);
        bool Update(IEnumerable<TItem> enumItems, Action<TItem, TItem> actionUpdate);

        int Remove(HashSet<TID> setIDs);
        int RemoveNot(HashSet<TID> setIDs);

        IEnumerable<TID> AllIDs();
    }
}
