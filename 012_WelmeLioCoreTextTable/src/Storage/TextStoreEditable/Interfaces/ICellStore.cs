using WelmeLio.Core.TextTable.Storage.Shared;

namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces
{
    /// <summary>
    /// Provides access to the ID factory and the column, row and cell collections of a store.
    /// </summary>
    interface ICellStore
    {
        /// <summary>
        /// Supplies the IDs for new columns, rows and cells.
        /// </summary>
        IDFactory IDFactory { get; }

        ColumnCollection Columns { get; }
        RowCollection Rows { get; }

        /// <summary>
        /// The store gives the concrete collections, not the public interfaces, so internal members
        /// stay reachable.
        /// </summary>
        CellCollection Cells { get; }
    }
}
