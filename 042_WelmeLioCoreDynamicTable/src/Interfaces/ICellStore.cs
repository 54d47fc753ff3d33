using WelmeLio.Core.DynamicTable.ReportSource;

namespace WelmeLio.Core.DynamicTable.Interfaces
{

  /// <summary>
  /// Interface that provides internal access to the cell collection for IDataProviders.
  /// This is used to populate the report source with cells.
  /// </summary>
  internal interface ICellStore
  {
    /// <summary>
    /// Gives data providers the concrete collections so they can fill a report source with cells.
    /// </summary>
    ColumnCollection Columns { get; }
    RowCollection Rows { get; }
    CellCollection Cells { get; }
  }
}
