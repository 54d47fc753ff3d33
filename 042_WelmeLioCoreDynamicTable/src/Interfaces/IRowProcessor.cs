/*
 * Per-row processing over a View: Initialise with a start and end row, ProcessRow for a Row
 * returning an object, then Finalise.
 */
using WelmeLio.Core.DynamicTable.ReportSource;
using WelmeLio.Core.DynamicTable.ReportSource.Views;

namespace WelmeLio.Core.DynamicTable.Interfaces
{
  public interface IRowProcessor
  {
    void Initialise(View viewOperate, int intStartRow, int intEndRow);
    object ProcessRow(View viewOperate, Row rowSource);
    void Finalise(View viewOperate);
  }
}
