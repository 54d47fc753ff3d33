/*
 * Callbacks for exporting a cell source: output open and close with a success flag, a column
 * header pass, and per-row open, cell value or cell error, and close, writing through Storage.
 */
using System;
using WelmeLio.Core.DynamicTable.Interfaces;
using WelmeLio.Core.DynamicTable.ReportSource;

namespace WelmeLio.Core.DynamicTable.DataOperation.Interfaces
{
  public interface IExportProcessor
  {
    IExportTextStorage Storage { get; }
    void OutputOpen(ICellSource cellSource);
    void OutputClose(ICellSource cellSource, bool bSucessful);
    void ColumnsOpen();
    void ColumnOutput(int intColumn, Column colSource);
    void ColumnsClose();
    void RowOpen(int intRow);
    void CellOutput(int intRow, int intColumn, Column colSource, Object objValue);
    void CellError(int intRow, int intColumn, Column colSource,Exception expError);
    void RowClose(int intRow);
  }
}
