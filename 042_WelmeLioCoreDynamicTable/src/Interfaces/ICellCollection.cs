using System.Collections.Generic;
using WelmeLio.Core.DynamicTable.Events;
using WelmeLio.Core.DynamicTable.ReportSource;

namespace WelmeLio.Core.DynamicTable.Interfaces
{
  /// <summary>
  /// Internal access to the collection for loading purposes.
  /// </summary>
  internal interface ICellCollection
  {
    /// <summary>
    /// Called when the ICellCollection has a change.
    /// </summary>
    event CellChangedEventHandler CellChanged;

    /// <summary>
    /// The number of cells in the collection.
    /// </summary>
    int Count { get; }

    /// <summary>
    /// Assigns a value to a cell defined by the row and column.
    /// </summary>
    /// <param name="column">The column containg the cell.</param>
    /// <param name="row">The row containg the cell.</param>
    /// <param name="objValue">The value of the cell.</param>
    void Add(Column column, Row row, object objValue); 

    /// <summary>
    /// Removes a cell at the specified intersection.
    /// </summary>
    /// <param name="column">The column to remove the cell from.</param>
    /// <param name="row">The row to remove the cell from.</param>
    void Remove(Column column, Row row);

    /// <summary>
    /// Removes multiple cells from all columns in a row.
    /// </summary>
    /// <param name="columns">The columns to remove cells from.</param> 
    /// <param name="row">The row to remove the cell from.</param>
    void Remove(IEnumerable<Column> columns, Row row);

    /// <summary>
    /// Removes multiple cells from one column to multiple rows.
    /// </summary>
    /// <param name="column">The column to remove the cell from.</param>
    /// <param name="rows">The rows to remove cells from.</param> 
    void Remove(Column column, IEnumerable<Row> rows);

    /// <summary>
    /// REmoves all cells from the collection.
    /// </summary>
    void Clear();
  }
}
