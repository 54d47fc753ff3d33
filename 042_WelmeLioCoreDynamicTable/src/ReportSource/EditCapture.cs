/*
 * Records the edits made to a Table while capture is active, so that they can be undone later. The
 * constructor subscribes to the table's column, row and cell events. The handlers snapshot the
 * columns once, list added and removed rows, and log the prior value of each changed cell.
 * EndCapture unsubscribes and takes the cell log out of loading mode. Only after that will
 * ReverseChanges replay everything inside a new table capture, and it returns the EditCapture that
 * the table's EndCapture hands back.
 */
using System;
using System.Collections.Generic;
using WelmeLio.Core.DynamicTable.Interfaces;
using WelmeLio.Core.DynamicTable.Events;
using System.Data;

namespace WelmeLio.Core.DynamicTable.ReportSource
{
    public class EditCapture
    {
        private readonly Table _tblMonior = null;
        private readonly CellCollection _ccCellChanges = null;
        private ColumnCollection _ccSnapShot = null;
        private List<Row> _lstRowsAdded = null;
        private List<Row> _lstRowsDeleted = null;
        private int _intChangeCount = 0;

        /// <summary>
        /// Starts true, so ReverseChanges throws until EndCapture has cleared it.
        /// </summary>
        private bool _bCapturing = true;

        internal EditCapture(Table csMonior)
        {
            _tblMonior = csMonior;

            _ccCellChanges = new CellCollection();
            // The cell log stays in loading mode for as long as events are being recorded.
            // EndCapture switches it back.
            _ccCellChanges.Loading = true;

            _tblMonior.Columns.EditStarted += Columns_EditStarted;
            _tblMonior.Columns.EditCompleted += Columns_EditCompleted;

            _tblMonior.Rows.RowChange += Row_Changed;
            _tblMonior.Rows.RowBlockChange += Row_BlockChange;

            _tblMonior.Cells.CellChanged += Cells_CellChanged;
        }

        public int ChangeCount
        {
            // The column snapshot counts once, each recorded row counts once, and each cell log
            // entry is added on top. Example: one column edit, two added rows and three logged
            // cells give 1 + 2 + 3 = 6.
            get { return _intChangeCount + _ccCellChanges.Count; }
        }

        public EditCapture ReverseChanges()
        {
            if (_bCapturing)
            {
                throw new ReadOnlyException("Capture is still in progress.");
            }

            // The undo runs inside a fresh capture on the same table, so the reversal is itself
            // recorded and can be reversed in turn.
            _tblMonior.BeginCapture();

            if (_ccSnapShot != null)
            {
                try
                {
                    // The try/finally makes EndEdit run even when SetFrom throws, so the column
                    // collection is never left in edit mode.
                    _tblMonior.Columns.BeginEdit();
                    _tblMonior.Columns.SetFrom(_ccSnapShot);
                }
                finally 
                {
                    _tblMonior.Columns.EndEdit();
                }
            }

            if (_ccCellChanges.Count > 0)
            {
                _tblMonior.Cells.CaptureApply(_ccCellChanges);
            }

            if (_lstRowsAdded != null)
            {
                // Rows added during capture are taken out before the deleted rows are re-added.
                // Columns were restored first and cells second.
                _tblMonior.Rows.RemoveBlock(_lstRowsAdded, false);
            }

            if (_lstRowsDeleted != null)
            {
                foreach (Row crow in _lstRowsDeleted)
                {
                    _tblMonior.Rows.Add(crow);
                }
            }

            return _tblMonior.EndCapture();
        }

        /// <summary>
        /// Guarded by the flag, so a second call does nothing and never unsubscribes twice.
        /// </summary>
        internal void EndCapture()
        {
            if (_bCapturing)
            {
                _bCapturing = false;

                _tblMonior.Columns.EditStarted -= Columns_EditStarted;
                _tblMonior.Columns.EditCompleted -= Columns_EditCompleted;

                _tblMonior.Rows.RowChange -= Row_Changed;
                _tblMonior.Rows.RowBlockChange -= Row_BlockChange;

                _tblMonior.Cells.CellChanged -= Cells_CellChanged;

                _ccCellChanges.Loading = false;
            }
        }

        public bool HasColumns()
        {
            if (_ccSnapShot != null)
                return true;
            return false;
        }

        public bool HasRows()
        {
            if (_lstRowsAdded != null)
                return true;
            if (_lstRowsDeleted != null)
                return true;
            return false;
        }

        public bool HasCells()
        {
            return _ccCellChanges.Count > 0;
        }

        #region Column Capture

        private void Columns_EditStarted(object sender, EventArgs e)
        {
            // Only the first EditStarted takes a snapshot, so it holds the columns as they were
            // before any edit. Later column edits neither replace it nor raise the count.
            if (_ccSnapShot == null)
            {
                _ccSnapShot = _tblMonior.CopyColumns();
                _intChangeCount++;
            }
        }

        private void Columns_EditCompleted(object sender, EventArgs e)
        {
        }

        #endregion

        #region Rows Capture

        private void Row_Changed(IRowCollection sender, RowChangeEventArgs e)
        {
            switch (e.Change)
            { 
                case RowChangeType.Added:
                    PushRowAdded(e.Row);
                    break;
                case RowChangeType.Removing:
                    PushRowDeleted(e.Row);
                    break;
                case RowChangeType.Clearing:
                    // Every row still in the collection is recorded as deleted before the clear.
                    // This depends on the sender being castable to IEnumerable<Row>.
                    foreach (Row cblock in (IEnumerable<Row>)sender)
                    {
                        PushRowDeleted(cblock);
                    }
                    break;
            }
        }

        private void Row_BlockChange(IRowCollection sender, RowBlockChangeEventArgs e)
        {
            switch (e.Change)
            { 
                // Only block removals are recorded. Any other block change is ignored here.
                case RowBlockChangeType.Removing:
                    foreach (Row cblock in e.Rows)
                    {
                        PushRowDeleted(cblock);
                    }
                    break;
            }
        }

        #endregion

        #region Cell Capture

        private void Cells_CellChanged(ICellCollection sender, CellChangedEventArgs e)
        {
            switch (e.Change)
            {
                default: break;
                case CellChangedType.Added:
                    // A newly added cell is logged with null as its prior value. Changed and
                    // deleted cells keep their old value, and resets are not logged.
                    _ccCellChanges.CaptureAdd(e.CellID, null);
                    break;
                case CellChangedType.Changed:
                case CellChangedType.Deleted:
                    _ccCellChanges.CaptureAdd(e.CellID, e.OldValue);
                    break;
                case CellChangedType.Reset:
                    break;
            }
        }

        #endregion

        #region Helpers

        private void PushRowAdded(Row colUpdate)
        {
            // Both row lists are created lazily, so a null list means nothing of that kind was
            // captured. HasRows and ReverseChanges rely on this.
            if (_lstRowsAdded == null)
                _lstRowsAdded = new List<Row>();
            _lstRowsAdded.Add(colUpdate);
            _intChangeCount++;
        }

        private void PushRowDeleted(Row colDelete)
        {
            if (_lstRowsDeleted == null)
                _lstRowsDeleted = new List<Row>();
            _lstRowsDeleted.Add(colDelete);
            _intChangeCount++;
        }

        #endregion
    }
}
