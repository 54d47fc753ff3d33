/*
 * Adds column and row sequences to ICellEnumerator, with Cell-prefixed variants alongside the
 * plain ones.
 */
using System.Collections;
using System.Collections.Generic;
using WelmeLio.Core.DynamicTable.ReportSource;

namespace WelmeLio.Core.DynamicTable.Interfaces
{
  public interface IStoreEnumerator : ICellEnumerator
  {
    IEnumerable<Column> Columns();
    IEnumerable<Column> CellColumns();
    IEnumerable<Row> Rows();
    IEnumerable<Row> CellRows();
  }
}
