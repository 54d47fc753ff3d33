/*
 * Exposes a read-only, countable and indexable sequence of data columns.
 */
using System.Collections.Generic;

namespace WelmeLio.Core.TextTable.Storage.Shared.Interface
{
    public interface IDataColumnCollection : IEnumerable<IDataColumn>
    {
        int Count { get; }

        IDataColumn this[int index] { get; }
    }
}
