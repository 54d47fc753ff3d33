/*
 * Records the edits made to one Table so they can be undone. The constructor subscribes to the
 * table's column, row and cell events, and each handler stores the state before the change: one
 * snapshot of the columns, the rows added, the rows removed with their indexes, and cell IDs with
 * their old values. EndCapture unsubscribes, and ReverseChanges only runs after that. It replays
 * the stored state inside the table's own BeginCapture and EndCapture pair and returns the
 * EditCapture that the pair produces.
 */
using System;
using System.Collections.Generic;
using System.Data;

using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Events;

namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Capture
{
    public sealed class EditCapture
    {
        private readonly Table _tblMonitor;
        private readonly CellCapture _ccCellChanges;

        private ColumnCollection _ccSnapShot;
        private List<Row> _lstRowsAdded;
        private List<rowCapture> _lstRowsDeleted;
        /// <summary>
        /// Counts the column snapshot and each row entry, while cell entries are counted by
        /// _ccCellChanges, which is why ChangeCount adds the two.
        /// </summary>
        private int _intChangeCount = 0;

        /// <summary>
        /// Starts true and is cleared only by EndCapture, which is what ReverseChanges checks.
        /// </summary>
        private bool _bCapturing = true;


        internal EditCapture(Table tableMonitor)
        {
            _tblMonitor = tableMonitor;
            _ccCellChanges = new CellCapture();

            _tblMonitor.Columns.EditStarted += Columns_EditStarted;
            _tblMonitor.Columns.EditCompleted += Columns_EditCompleted;

            _tblMonitor.Rows.RowChange += Row_Changed;
            _tblMonitor.Rows.RowBlockChange += Row_BlockChange;
            _tblMonitor.Cells.CellChanged += Cells_CellChanged;
        }


        /// <summary>
        /// For example, one column snapshot, two rows added and three cell entries give 3 + 3 = 6.
        /// </summary>
        public int ChangeCount
        {
            get
            {
                return _intChangeCount + _ccCellChanges.Count;
            }
        }


        public int CellChangeCount
        {
            get
            {
                return _ccCellChanges.Count;
            }
        }


        public EditCapture ReverseChanges()
        {
            // The replay raises the same table events these handlers listen to, so while still
            // subscribed they would be appended to the lists being replayed.
            if (_bCapturing)
                throw new ReadOnlyException("Capture is still in progress.");
            try
            {
                // The flag is reset in the finally block even if any replay step throws.
                _tblMonitor.ReversingChanges = true;
                // The Table's EndCapture at the end of the try block returns a capture of the
                // replay steps made between these two calls.
                _tblMonitor.BeginCapture();

                if (_ccSnapShot != null)
                {
                    try
                    {
                        // EndEdit sits in a finally block so the column edit is closed even when
                        // SetFrom throws.
                        _tblMonitor.Columns.BeginEdit();
                        _tblMonitor.Columns.SetFrom(_ccSnapShot);
                    }
                    finally
                    {
                        _tblMonitor.Columns.EndEdit();
                    }
                }

                // Entries from added cells carry a null value, and the others carry the value from
                // before the change.
                if (_ccCellChanges.Count > 0)
                    _tblMonitor.Cells.CaptureApply(_ccCellChanges);

                if (_lstRowsAdded != null)
                    _tblMonitor.Rows.RemoveBlock(_lstRowsAdded, false);

                if (_lstRowsDeleted != null)
                {
                    // Rows are reinserted in the reverse of the order they were recorded, at the
                    // index each held when its removal was captured.
                    for (int intRow = _lstRowsDeleted.Count - 1; intRow >= 0; intRow--)
                        _tblMonitor.Rows.Insert(_lstRowsDeleted[intRow].Index, _lstRowsDeleted[intRow].Row);
                }
                return _tblMonitor.EndCapture();
            }
            finally
            {
                _tblMonitor.ReversingChanges = false;
            }
        }


        internal void EndCapture()
        {
            // The guard makes a second call do nothing, so handlers are never unsubscribed twice.
            if (_bCapturing)
            {
                _bCapturing = false;

                _tblMonitor.Columns.EditStarted -= Columns_EditStarted;
                _tblMonitor.Columns.EditCompleted -= Columns_EditCompleted;

                _tblMonitor.Rows.RowChange -= Row_Changed;
                _tblMonitor.Rows.RowBlockChange -= Row_BlockChange;
                _tblMonitor.Cells.CellChanged -= Cells_CellChanged;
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


        /// <summary>
        /// Only the first EditStarted takes a snapshot, so it holds the columns as they were before
        /// any column edit in this capture and is counted once.
        /// </summary>
        private void Columns_EditStarted(object sender, EventArgs e)
        {
            if (_ccSnapShot == null)
            {
                _ccSnapShot = _tblMonitor.CopyColumns();
                _intChangeCount++;
            }
        }

        /// <summary>
        /// If the finished edit leaves the columns equal to the snapshot, the snapshot and its
        /// count are dropped, so HasColumns stays false and a later edit takes a fresh snapshot.
        /// </summary>
        private void Columns_EditCompleted(object sender, EventArgs e)
        {
            if ((_ccSnapShot != null) && (!_tblMonitor.Columns.IsDifferent(_ccSnapShot)))
            {
                _ccSnapShot = null;
                _intChangeCount--;
            }
        }


        /// <summary>
        /// Removing is recorded while e.Index is still the row's position, and Removed is ignored
        /// because that removal has already been captured.
        /// </summary>
        private void Row_Changed(Interfaces.IRowCollection sender, RowChangeEventArgs e)
        {
            switch (e.Change)
            {
                case RowChangeType.Added:
                    PushRowAdded(e.Row);
                    break;

                case RowChangeType.Removing:
                    PushRowDeleted(e.Index, e.Row);
                    break;

                case RowChangeType.Clearing:
                    List<rowCapture> lstCleared = new List<rowCapture>();
                    // The index of each row is read before the clear empties the collection.
                    foreach (Row rowActive in sender)
                        lstCleared.Add(new rowCapture(sender.GetIndex(rowActive), rowActive));
                    PushRowsDeleted(lstCleared);
                    break;

                case RowChangeType.Removed:
                    break;
            }
        }

        private void Row_BlockChange(Interfaces.IRowCollection sender, RowBlockChangeEventArgs e)
        {
            // Block changes of any other type are not recorded by this handler.
            if (e.Change == RowBlockChangeType.Removing)
            {
                List<rowCapture> lstBlock = new List<rowCapture>();
                foreach (Row rowActive in e.Rows)
                    lstBlock.Add(new rowCapture(sender.GetIndex(rowActive), rowActive));
                PushRowsDeleted(lstBlock);
            }
        }


        private void Cells_CellChanged(Interfaces.ICellCollection sender, CellChangedEventArgs e)
        {
            // An Added entry stores null as the prior value, and Reset is not recorded.
            switch (e.Change)
            {
                case CellChangedType.Added:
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


        private void PushRowAdded(Row rowUpdate)
        {
            if (_lstRowsAdded == null)
                _lstRowsAdded = new List<Row>();

            _lstRowsAdded.Add(rowUpdate);
            _intChangeCount++;
        }

        private void PushRowDeleted(int intIndex, Row rowDelete)
        {
            if (_lstRowsDeleted == null)
                _lstRowsDeleted = new List<rowCapture>();

            _lstRowsDeleted.Add(new rowCapture(intIndex, rowDelete));
            _intChangeCount++;
        }

        /// <summary>
        /// For example, block rows at indexes 2, 5 and 3 are appended as 5, 3, 2, and the backwards
        /// replay inserts 2, then 3, then 5, each into a collection that already holds the lower
        /// restored rows.
        /// </summary>
        private void PushRowsDeleted(List<rowCapture> lstBatch)
        {
            // Highest index first, so the backwards replay reinserts the lowest index first.
            lstBatch.Sort((a, b) => b.Index.CompareTo(a.Index));
            foreach (rowCapture rc in lstBatch)
                PushRowDeleted(rc.Index, rc.Row);
        }


        /// <summary>
        /// Pairs a removed row with the index it held when its removal was captured.
        /// </summary>
        private struct rowCapture
        {
            public int Index;
            public Row Row;


            public rowCapture(int index, Row row)
            {
                Index = index;
                Row = row;
            }
        }
    }
}
