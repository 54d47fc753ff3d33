using System.Collections.Generic;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;

namespace WelmeLio.Core.TextTable.Storage.DataStore.Interface.Internal
{
    /// <summary>
    /// Holds typed cell values keyed by the pair of column and row rather than by position.
    /// </summary>
    interface IDataCellCollection
    {
        object this[IColumnEx column, IDataRow row] { get; set; }

        bool AddIfNull(IColumnEx column, IDataRow dataRow, object objValue);
        void Remove(IColumnEx column, IEnumerable<IDataRow> rows);
        void Remove(IEnumerable<IColumnEx> columns, IDataRow row);
        void Clear();
    }
}
