/*
 * Adds lookup by name to IListStorage, so items must implement INamedItem as well as IListItem.
 */
using WelmeLio.Core.Collections.List.Record.Interface;
using WelmeLio.Core.Collections.Interfaces;

namespace WelmeLio.Core.Data.Model.Interfaces.StorageList
{
    public interface IListStorageNamed<TID, TItem> : IListStorage<TID, TItem>
        where TItem : IListItem<TID>, INamedItem
    {
        TItem FindItem(string strName);
    }
}
