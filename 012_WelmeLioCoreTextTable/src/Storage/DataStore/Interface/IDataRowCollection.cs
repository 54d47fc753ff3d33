using System.Collections.Generic;

namespace WelmeLio.Core.TextTable.Storage.DataStore.Interface
{
    /// <summary>
    /// Row list of a data store exposing a count, index access and enumeration.
    /// </summary>
    public interface IDataRowCollection : IEnumerable<IDataRow>
    {
        int Count { get; }

        IDataRow this[int index] { get; }
    }
}
