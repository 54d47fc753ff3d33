/*
 * Base class for a presentation over a Table. It keeps its own ordered list of visible columns and
 * a list of the rows that FilterRow accepts, and keeps both in step with the table through event
 * handlers. Column edits only record a pending sync level; the view-column collection is synced
 * when the table's column edit completes, and that collection's own events then add, remove or
 * reorder columns in the presentation. Row changes are applied to the row presentation as they
 * arrive, but a full row rebuild waits until the Rows property is next read. The cell indexers
 * resolve positions through both presentations and write through to the table.
 */
using WelmeLio.Core.TextTable.Storage.Shared.Interface;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Events;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;
using System;

namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Views {
    public abstract class View : IReportSource {
        /// <summary>
        /// Pending column sync level: None needs no work, Update applies incremental changes, and
        /// Full rebuilds. Once Full is set, nothing lowers it to Update before the next sync.
        /// </summary>
        private enum ViewColumnsSync {
            None,
            Update,
            Full
        }

        private bool _bDisposed = false;
        private Table _tblSource = null;
        private ColumnViewCollection _viewColumns = null;
        private ColumnPresentation _columnPresentation = null;
        private ViewColumnsSync _bResyncColumns = ViewColumnsSync.None;
        private RowPresentation _rowPresentation = null;
        /// <summary>
        /// Set when the row presentation must be rebuilt from the whole table;
        /// PresentationRow_CheckSync clears it on the next read of Rows.
        /// </summary>
        private bool _bResyncRows = false;

        protected View(Table tblSource, bool bRefresh) {
            _tblSource = tblSource;
            _viewColumns = new ColumnViewCollection();
            _columnPresentation = new ColumnPresentation();

            _rowPresentation = new RowPresentation(this);

            _tblSource.Columns.EditStarted += Table_ColumnsEditStarted;
            _tblSource.Columns.ColumnChange += Table_ColumnChanged;
            _tblSource.Columns.EditCompleted += Table_ColumnsEditCompleted;

            _tblSource.Rows.RowChange += Table_RowChanged;
            _tblSource.Rows.RowBlockChange += Table_RowBlockChange;

            // This handler is attached before the first SyncAll so that any events raised by that
            // sync reach the column presentation.
            _viewColumns.ColumnViewChanged += View_ColumnsChanged;

            _viewColumns._UpdateSource(_tblSource.Columns);
            _viewColumns.SyncAll(false);

            // With bRefresh false, the row presentation starts empty and fills only through table
            // events or through a subclass.
            _bResyncRows = bRefresh;
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the disposing path detaches from the table and the view columns and drops the
        /// collections; the finalizer path touches no managed objects. _bDisposed is set on both
        /// paths, so later member access throws.
        /// </summary>
        protected virtual void Dispose(bool bDisposing) {
            if (!_bDisposed) {
                if (bDisposing) {
                    if (_tblSource != null) {
                        _tblSource.Columns.EditStarted -= Table_ColumnsEditStarted;
                        _tblSource.Columns.ColumnChange -= Table_ColumnChanged;
                        _tblSource.Columns.EditCompleted -= Table_ColumnsEditCompleted;

                        _tblSource.Rows.RowChange -= Table_RowChanged;
                        _tblSource.Rows.RowBlockChange -= Table_RowBlockChange;

                        _tblSource = null;
                    }

                    if (_viewColumns != null) {
                        _viewColumns.ColumnViewChanged -= View_ColumnsChanged;
                        _viewColumns.ColumnWidths = null;
                        _viewColumns = null;
                    }

                    if (_columnPresentation != null) {
                        _columnPresentation = null;
                    }

                    if (_rowPresentation != null) {
                        _rowPresentation.Dispose();
                        _rowPresentation = null;
                    }

                    _bResyncColumns = ViewColumnsSync.None;
                }
            }

            _bDisposed = true;
        }

        protected bool _Disposed {
            get {
                return _bDisposed;
            }
        }

        protected void _CheckDisposed() {
            if (_bDisposed) {
                throw new ObjectDisposedException(GetType().Name);
            }
        }

        ~View() {
            Dispose(false);
        }

        public Table Source {
            get {
                _CheckDisposed();
                return _tblSource;
            }
        }

        IReportSource IReportSource.Source => _tblSource;

        public ColumnPresentation Columns {
            get {
                _CheckDisposed();
                return _columnPresentation;
            }
        }

        IColumnCollection ICellSource.Columns => Columns;

        public ColumnViewCollection ViewColumns {
            get {
                _CheckDisposed();
                return _viewColumns;
            }
        }

        /// <summary>
        /// Reading Rows first finishes any pending full row rebuild, so the list returned is
        /// current; the indexers that go through Rows get the same guarantee.
        /// </summary>
        public RowPresentation Rows {
            get {
                _CheckDisposed();
                PresentationRow_CheckSync();
                return _rowPresentation;
            }
        }

        IRowCollection ICellSource.Rows => Rows;

        /// <summary>
        /// nColumn indexes the column presentation, which holds only the visible columns in view
        /// order, and nRow indexes the filtered row presentation, not the table.
        /// </summary>
        public string this[int nRow, int nColumn] {
            get {
                _CheckDisposed();
                return Rows[nRow][_columnPresentation[nColumn]];
            }

            set {
                _CheckDisposed();
                Rows[nRow][_columnPresentation[nColumn]] = value;
            }
        }

        public string this[ICell cell] {
            get {
                _CheckDisposed();
                return Rows[cell.Row][_columnPresentation[cell.Column]];
            }

            set {
                _CheckDisposed();
                Rows[cell.Row][_columnPresentation[cell.Column]] = value;
            }
        }

        public string this[int nRow, Column column] {
            get {
                _CheckDisposed();
                return Rows[nRow][column];
            }

            set {
                _CheckDisposed();
                Rows[nRow][column] = value;
            }
        }

        /// <summary>
        /// Addresses the cell by row and column identity directly in the table's cell store. It
        /// bypasses both presentations and any pending row rebuild, so it also reaches rows and
        /// columns that this view hides.
        /// </summary>
        public string this[IRowEx row, IColumnEx column] {
            get {
                _CheckDisposed();
                return _tblSource.Cells[column, row];
            }

            set {
                _CheckDisposed();
                _tblSource.Cells[column, row] = value;
            }
        }

        /// <summary>
        /// Reorders this view's columns and rows to follow another cell source. Columns are aligned
        /// only when the source's column collection supports lookup by uint ID; rows are aligned
        /// whenever the source returns a row collection.
        /// </summary>
        public void AlignContent(ICellSource rsFrom) {
            if (rsFrom.Columns is Collections.Interfaces.IIdenifiableCollection<uint, Column> cols) {
                _columnPresentation.AlignOrder(cols);
            }
            var rowsTo = rsFrom.Rows;
            if (rowsTo != null) {
                _rowPresentation.AlignOrder(rowsTo);
            }
        }

        #region -- Callback Functions --

        private void Table_ColumnsEditStarted(object sender, EventArgs e) {
        }

        /// <summary>
        /// Records which kind of column sync is needed and leaves the work to
        /// Table_ColumnsEditCompleted. A removal is also passed to the row presentation right away,
        /// while sender[e.Index] still resolves to the column being removed.
        /// </summary>
        private void Table_ColumnChanged(IColumnCollection sender, ColumnChangeEventArgs e) {
            switch (e.Change) {
            case ColumnChangeType.Added:
            case ColumnChangeType.Changed:
            case ColumnChangeType.Removing:
                // An earlier Moved or Reset in the same edit already requires a full sync, which
                // must not be weakened to Update.
                if (_bResyncColumns != ViewColumnsSync.Full) {
                    _bResyncColumns = ViewColumnsSync.Update;
                }
                if (e.Change == ColumnChangeType.Removing) {
                    _rowPresentation.ColumnDeleted(sender[e.Index]);
                }
                break;
            case ColumnChangeType.Moved:
                _bResyncColumns = ViewColumnsSync.Full;
                break;
            case ColumnChangeType.Reset:
                _bResyncColumns = ViewColumnsSync.Full;
                _rowPresentation.ColumnsCleared();
                break;
            }
        }

        private void Table_ColumnsEditCompleted(object sender, EventArgs e) {
            Columns_CheckSync(false);
        }

        /// <summary>
        /// Clears the pending level before syncing, so a change raised during the sync is recorded
        /// again rather than lost. If bForce is set and nothing is pending, SyncChanges runs.
        /// </summary>
        private void Columns_CheckSync(bool bForce) {
            if (_bResyncColumns != ViewColumnsSync.None || bForce) {
                bool bFull = _bResyncColumns == ViewColumnsSync.Full;
                _bResyncColumns = ViewColumnsSync.None;
                if (bFull) {
                    _viewColumns.SyncAll(false);
                    return;
                }
                _viewColumns.SyncChanges();
            }
        }

        /// <summary>
        /// Mirrors view-column events into the presentation, which holds only visible columns.
        /// Changed may add or remove, because visibility may have flipped. Moved removes the column
        /// and inserts it again, so it lands after its new anchor.
        /// </summary>
        private void View_ColumnsChanged(IColumnViewCollection sender, ColumnViewChangedEventArgs e) {
            switch (e.Change) {
            case ColumnViewChangeType.Added:
                if (_viewColumns[e.Index].Visible) {
                    PresentationColumn_Add(e.Index);
                }
                break;
            case ColumnViewChangeType.Changed:
                if (_viewColumns[e.Index].Visible) {
                    PresentationColumn_Add(e.Index);
                } else {
                    PresentationColumn_Remove(sender[e.Index].Column);
                }
                break;
            case ColumnViewChangeType.Removing:
                PresentationColumn_Remove(sender[e.Index].Column);
                break;
            case ColumnViewChangeType.Moved:
                if (_viewColumns[e.Index].Visible) {
                    PresentationColumn_Remove(sender[e.Index].Column);
                    PresentationColumn_Add(e.Index);
                }
                break;
            case ColumnViewChangeType.Reset:
                PresentationColumn_ReloadAll();
                break;
            }
        }

        /// <summary>
        /// A column already in the presentation is only updated in place. Otherwise it is inserted
        /// right after the presentation position of the view column that PreviousVisible returns,
        /// or first if that is -1. Example: if the anchor column sits at presentation index 3, the
        /// new column goes in at 4.
        /// </summary>
        private void PresentationColumn_Add(int nViewIndex) {
            var columnSolid = _viewColumns[nViewIndex].Column;
            if (_columnPresentation.Contains(columnSolid)) {
                _columnPresentation.Update(columnSolid);
            } else {
                int nLastIndex = _viewColumns.PreviousVisible(nViewIndex - 1);
                int nInsertIndex;
                if (nLastIndex == -1) {
                    nInsertIndex = 0;
                } else {
                    nInsertIndex = _columnPresentation.IndexOf(_viewColumns[nLastIndex].Column) + 1;
                }
                _columnPresentation.Insert(nInsertIndex, columnSolid);
            }
        }

        private void PresentationColumn_Remove(Column colRemove) {
            _columnPresentation.Remove(colRemove);
        }

        /// <summary>
        /// Clears and refills the presentation from the visible view columns in view order, with
        /// events held during the rebuild and released afterwards.
        /// </summary>
        private void PresentationColumn_ReloadAll() {
            _columnPresentation.HoldEvents();
            _columnPresentation.Clear();
            foreach (var colView in _viewColumns) {
                if (colView.Visible) {
                    _columnPresentation.Add(colView.Column);
                }
            }
            _columnPresentation.ReleaseEvents(true);
        }

        /// <summary>
        /// Added rows enter the presentation only if FilterRow accepts them; removals, clears and
        /// resets are passed on whatever the filter says.
        /// </summary>
        private void Table_RowChanged(IRowCollection sender, RowChangeEventArgs e) {
            switch (e.Change) {
            case RowChangeType.Added:
                if (FilterRow(e.Row)) {
                    _rowPresentation._Add(e.Row);
                }
                break;
            case RowChangeType.Removing:
                _rowPresentation._Remove(e.Row);
                break;
            case RowChangeType.Cleared:
                _rowPresentation._Clear(true);
                break;
            case RowChangeType.Reset:
                _rowPresentation._Reset(true);
                break;
            }
        }

        private void Table_RowBlockChange(IRowCollection sender, RowBlockChangeEventArgs e) {
            switch (e.Change) {
            case RowBlockChangeType.Removing:
                _rowPresentation._RemoveBlock(e.Rows);
                break;
            }
        }

        /// <summary>
        /// Decides whether a row belongs in the view, both for rows added to the table and during a
        /// full rebuild.
        /// </summary>
        protected abstract bool FilterRow(Row rowFilter);

        /// <summary>
        /// Rebuilds the row presentation from every table row in table order, keeping the rows that
        /// FilterRow accepts, with events held until the rebuild ends. It uses the fields rather
        /// than the Rows property, which would call this method again. Returns whether a rebuild
        /// ran.
        /// </summary>
        private bool PresentationRow_CheckSync() {
            if (!_bResyncRows) {
                return false;
            }

            Row rowCheck;
            var rowsChk = _tblSource.Rows;
            _bResyncRows = false;
            _rowPresentation.HoldEvents();
            _rowPresentation._Clear(false);
            for (int nRow = 0; nRow < rowsChk.Count; nRow++) {
                rowCheck = rowsChk[nRow];
                if (FilterRow(rowCheck)) {
                    _rowPresentation._Add(rowCheck);
                }
            }
            _rowPresentation.ReleaseEvents(false);

            return true;
        }

        #endregion
    }
}
