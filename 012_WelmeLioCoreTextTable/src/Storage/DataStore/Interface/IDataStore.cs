using System.Collections.Generic;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;

namespace WelmeLio.Core.TextTable.Storage.DataStore.Interface
{
    /// <summary>
    /// A store of typed rows, reached by its columns and rows; enumeration yields the rows.
    /// </summary>
    public interface IDataStore : IEnumerable<IDataRow>
    {
        IDataColumnCollection Columns { get; }
        IDataRowCollection Rows { get; }
    }
}
