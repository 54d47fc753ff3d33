/*
 * A grid of values addressed by row and column, by index or by Column and Row objects; in each
 * indexer the row comes first.
 */
using WelmeLio.Core.DynamicTable.ReportSource;

namespace WelmeLio.Core.DynamicTable.Interfaces
{
  public interface ICellSource 
  {
    IColumnCollection Columns { get; }
    IRowCollection Rows { get; }
    object this[int nRow, int nColumn] { get; set; }
    object this[int nRow, Column column] { get; set; }
    object this[Row row, Column column] { get; set; }
  }
}
