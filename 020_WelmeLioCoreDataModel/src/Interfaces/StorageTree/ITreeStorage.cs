/*
 * A tree store contract with lookups by ID, parent, child name, children and path, plus add,
 * update and delete.
 */
using System;
using System.Collections.Generic;
using WelmeLio.Core.Collections.Interfaces;

namespace WelmeLio.Core.Data.Model.Interfaces.StorageTree
{
    public interface ITreeStorage<TID, TItem> where TItem : ITreeItem<TID>, INamedItem
    {
        IDisposable EnterLargeUpdate();

        IEnumerable<TItem> FetchAll();
        TItem GetItem(TID itemID);
        TItem GetParent(TID itemID);
        TItem GetChild(TID itemID, string strChildName);
        IEnumerable<TItem> FetchChildren(TID parentID);
        IEnumerable<TItem> FetchPath(TID itemID);

        /// <summary>
        /// The parent is passed in separately because ITreeItem exposes ParentID only as a getter.
        /// </summary>
        TItem AddItem(TID parentID, TItem item);
        TItem UpdateItem(TItem item);
        void DeleteItem(TItem item);
    }
}
