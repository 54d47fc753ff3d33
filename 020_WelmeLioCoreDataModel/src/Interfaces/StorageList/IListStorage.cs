/*
 * A persistent list store: EnterLargeUpdate returns an IDisposable scope, and AddItem and
 * UpdateItem each return a TItem, while DeleteItem returns nothing.
 */
using WelmeLio.Core.Collections.List.Record.Interface;
using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Data.Model.Interfaces.StorageList
{
    public interface IListStorage<TID, TItem> where TItem : IListItem<TID>
    {
        IDisposable EnterLargeUpdate();
        IEnumerable<TItem> FetchAll();
        TItem GetItem(TID id);
        TItem AddItem(TItem item);
        TItem UpdateItem(TItem item);
        void DeleteItem(TItem item);
    }
}
