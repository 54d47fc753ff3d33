/*
 * Declares the same two reads as IListDeltaStorage without inheriting from it, and adds a nullable
 * last-delete timestamp and a list of deleted IDs driven by a DeltaMonitor.
 */
using System;
using System.Collections.Generic;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Data.Model.Common;

namespace WelmeLio.Core.Data.Model.Interfaces.StorageDelta
{
    public interface IListDeltaStorageDelete<TID, TItem> where TItem : IIdenifiable<TID>
    {
        IEnumerable<TID> FetchAllIDs();
        IEnumerable<TItem> FetchAll(DeltaMonitor deltaMonitor);
        DateTime? FetchLastDelete();
        IEnumerable<TID> FetchDeleted(DeltaMonitor deltaMonitor);
    }
}
