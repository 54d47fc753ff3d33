/*
 * Read side of a store keyed by TID: one call lists every ID, and another returns items for a
 * given DeltaMonitor.
 */
using System.Collections.Generic;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Data.Model.Common;

namespace WelmeLio.Core.Data.Model.Interfaces.StorageDelta
{
    public interface IListDeltaStorage<TID, TItem> where TItem : IIdenifiable<TID>
    {
        IEnumerable<TID> FetchAllIDs();
        IEnumerable<TItem> FetchAll(DeltaMonitor deltaMonitor);
    }
}
