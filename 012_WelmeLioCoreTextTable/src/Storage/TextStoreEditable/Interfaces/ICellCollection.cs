/*
 * Declares the editable store's cell collection: a count and a CellChanged event, adding a value
 * at a column and row, removing one cell, a row's cells or a column's cells, and clearing.
 */
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Events;
using System.Collections;
using System.Collections.Generic;

namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces
{
    interface ICellCollection
    {
        int Count { get; }
        event CellChangedEventHandler CellChanged;

        void Add(Column column, Row row, string objValue);
        void Remove(Column column, Row row);
        void Remove(IEnumerable<Column> columns, Row row);
        void Remove(Column column, IEnumerable<Row> rows);
        void Clear();
    }
}
