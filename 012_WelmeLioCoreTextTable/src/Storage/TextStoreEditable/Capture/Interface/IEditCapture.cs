/*
 * Declares captured edits. The public side gives change counts by kind and returns reversed
 * changes as another capture, and the internal side ends capture and yields added rows, deleted
 * rows and cell changes as records.
 */
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Capture.Model;
using System.Collections.Generic;


namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Capture.Interface
{
    public interface IEditCapture
    {
        int ChangeCount { get; }
        int ColumnChangeCount { get; }
        int RowChangeCount { get; }
        int CellChangeCount { get; }

        IEditCapture ReverseChanges();
    }

    interface IEditCaptureInt : IEditCapture
    {
        void EndCapture();

        IEnumerable<RowRec> RowsAdded();
        IEnumerable<RowRec> RowsDeleted();
        IEnumerable<CellRec> CellChanges();
    }
}
