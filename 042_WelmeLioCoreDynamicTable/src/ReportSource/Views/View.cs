/*
 * Serves a source Table through a view with its own column order and visibility and its own row
 * set, while the cell data stays in the table. The constructor subscribes to the table's column,
 * row and cell events. Column changes are only recorded as a pending sync level and are applied to
 * the ColumnViewCollection when a column edit completes; that collection's events in turn keep the
 * ColumnPresentation of visible columns in view order. Rows are rebuilt lazily: events mark them
 * stale, and the next Rows read refills them from the table through FilterRow. Subclasses decide
 * through AutoSyncRowChanges whether table row changes flow in without a full rebuild.
 */
using System;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.DynamicTable.Events;
using WelmeLio.Core.DynamicTable.Interfaces;

namespace WelmeLio.Core.DynamicTable.ReportSource.Views
{
    public abstract class View : IReportSource
    {
        #region Field Members

        private bool _bDisposed;
        private string _strName = string.Empty;

        private Table _tblSource;
        private ColumnViewCollection _cvcColumnsActual;
        private ColumnPresentation _cpColumnsInterface;
        /// <summary>
        /// Pending column work: None, Update (SyncChanges, which keeps the user's order) or Full
        /// (SyncAll, which restores source order).
        /// </summary>
        private enum ViewColumnsSync { None, Update, Full };
        private ViewColumnsSync _bResyncColumns;

        private RowPresentation _rpRows;
        /// <summary>
        /// True means the row presentation is stale and will be rebuilt on the next Rows read.
        /// </summary>
        private bool _bResyncRows;

        #endregion

        #region Event Members

        private event EventHandler _eventNameChanged;

        #endregion

        #region Constructor

        /// <summary>
        /// View_ColumnsChanged is attached before the first SyncAll, so the Added events that call
        /// raises fill the presentation with the visible columns. bRefresh only marks the rows
        /// stale; no rows are read from the table until Rows is accessed.
        /// </summary>
        protected View(Table tblSource, bool bRefresh)
        {
            _tblSource = tblSource;
            _cvcColumnsActual = new ColumnViewCollection();
            _cpColumnsInterface = new ColumnPresentation();
            _rpRows = new RowPresentation(this);

            _tblSource.Columns.EditStarted += Table_ColumnsEditStarted;
            _tblSource.Columns.ColumnChange += Table_ColumnChanged;
            _tblSource.Columns.EditCompleted += Table_ColumnsEditCompleted;
            _tblSource.Rows.RowChange += Table_RowChanged;
            _tblSource.Rows.RowBlockChange += Table_RowBlockChange;
            _tblSource.Cells.CellChanged += Table_CellChanged;
            _cvcColumnsActual.ColumnViewChanged += View_ColumnsChanged;

            _cvcColumnsActual._UpdateSource(_tblSource.Columns);
            _cvcColumnsActual.SyncAll(false);
			_bResyncRows = bRefresh;
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Detaching from the table's events stops it from calling handlers that would touch the
        /// fields nulled here. When called from the finalizer (bDisposing false), only the disposed
        /// flag is set. A second call does nothing beyond setting the flag again.
        /// </summary>
        protected virtual void Dispose(bool bDisposing)
        {
            if (!_bDisposed)
            {
                if (bDisposing)
                {
                    if (_tblSource != null)
                    {
						_tblSource.Columns.EditStarted -= Table_ColumnsEditStarted;
						_tblSource.Columns.ColumnChange -= Table_ColumnChanged;
						_tblSource.Columns.EditCompleted -= Table_ColumnsEditCompleted;
						_tblSource.Rows.RowChange -= Table_RowChanged;
						_tblSource.Rows.RowBlockChange -= Table_RowBlockChange;
						_tblSource.Cells.CellChanged -= Table_CellChanged;
						_tblSource = null;
                    }
                    if (_cvcColumnsActual != null) 
					{
						_cvcColumnsActual.ColumnViewChanged -= View_ColumnsChanged;
						_cvcColumnsActual = null;
					}
                    if (_cpColumnsInterface != null)
					{
						_cpColumnsInterface = null;
					}
                    if (_rpRows != null)
                    {
                        _rpRows.Dispose();
                        _rpRows = null;
                    }
                    _bResyncColumns = ViewColumnsSync.None;
                }
            }
            _bDisposed = true;
        }

        protected bool _Disposed => _bDisposed;

        /// <summary>
        /// Accessors that call this throw ObjectDisposedException, named after the concrete view
        /// type, once the view is disposed.
        /// </summary>
        protected void _CheckDisposed()
        {
            if (_bDisposed) throw new ObjectDisposedException(GetType().Name);
        }

        ~View()
        {
            Dispose(false);
        }

        #endregion

        #region Public View Members

        /// <summary>
        /// NameChanged is raised only when the value actually differs; object.Equals also handles a
        /// null on either side.
        /// </summary>
        public string Name
        {
            get
            {
                _CheckDisposed();
                return (_strName);
            }
            set
            {
                _CheckDisposed();
                if (!object.Equals(_strName, value))
                {
                    _strName = value;
                    OnNameChanged();
                }
            }
        }

        public Table Source
        {
            get
            {
                _CheckDisposed();
                return (_tblSource);
            }
        }

        IReportSource IReportSource.Source => _tblSource;

        public ColumnPresentation Columns
        {
            get
            {
                _CheckDisposed();
                return (_cpColumnsInterface);
            }
        }

        IColumnCollection ICellSource.Columns => Columns;

        public ColumnViewCollection ViewColumns
        {
            get
            {
                _CheckDisposed();
                return (_cvcColumnsActual);
            }
        }

        /// <summary>
        /// Reading Rows first runs any pending rebuild, so a plain read can clear and refill the
        /// presentation and raise its events.
        /// </summary>
        public RowPresentation Rows
        {
            get
            {
                _CheckDisposed();

                Rows_CheckSync();

                return (_rpRows);
            }
        }

        IRowCollection ICellSource.Rows => Rows;

		protected abstract bool AutoSyncRowChanges();
		protected abstract bool FilterRow(Row rowFilter);

		#endregion

        #region Accessor Properites

        /// <summary>
        /// nColumn indexes the visible columns in view order, not the table ordinal: with B hidden
        /// in [A,B,C], column 1 is C.
        /// </summary>
        public object this[int nRow, int nColumn]
        {
            get
            {
                _CheckDisposed();

                return (Rows[nRow][_cpColumnsInterface[nColumn]]);
            }
            set
            {
                _CheckDisposed();

                Rows[nRow][(_cpColumnsInterface[nColumn])] = value;
            }
        }

        public object this[int nRow, Column column]
        {
            get
            {
                _CheckDisposed();

                return (Rows[nRow][column]);
            }
            set
            {
                _CheckDisposed();

                Rows[nRow][column] = value;
            }
        }

        /// <summary>
        /// Goes straight to the table's cells, so it also reaches rows and columns this view
        /// filters out or hides.
        /// </summary>
        public object this[Row row, Column column]
        {
            get
            {
                _CheckDisposed();

                return (_tblSource.Cells[column, row]);
            }
            set
            {
                _CheckDisposed();

                _tblSource.Cells[column, row] = value;
            }
        }

        #endregion

        #region EventHandlers

        public event EventHandler NameChanged
        {
            add => this._eventNameChanged += (value);
            remove => this._eventNameChanged -= (value);
        }

        protected internal virtual void OnNameChanged()
        {
            if (_eventNameChanged != null)
            {
                _eventNameChanged(this, EventArgs.Empty);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns true only when a rebuild actually ran. Without bForce, it only completes a
        /// rebuild that is already pending.
        /// </summary>
        public virtual bool RefreshRows(bool bForce)
        {
            _CheckDisposed();
            if (bForce)
            {
                Rows_SetSync(true);
            }
            return (Rows_CheckSync());
        }

        /// <summary>
        /// Each part is aligned only when the other source's collection is identifiable by ID;
        /// otherwise that part is left as it is.
        /// </summary>
        public void AlignContent(ICellSource rsFrom)
        {
            // Align Columns
            if (rsFrom.Columns is IIdenifiableCollection<uint, Column>)
            {
                _cpColumnsInterface.AlignOrder((IIdenifiableCollection<uint, Column>)rsFrom.Columns);
            }
            if (rsFrom.Rows is IIdenifiableCollection<ulong, Row>)
            {
                _rpRows.AlignOrder(rsFrom.Rows);
            }
        }

        #endregion

        #region Protected Methods

		/// <summary>
		/// Lets subclasses force a rebuild on the next Rows read, whatever AutoSyncRowChanges
		/// returns.
		/// </summary>
		protected internal void MarkRefreshRows()
		{
			_CheckDisposed ();
			Rows_SetSync (true);
		}

        /// <summary>
        /// Translates a visible-column position into that column's Ordinal in the table.
        /// </summary>
        protected internal int MapColumn(int nColumn)
        {
            _CheckDisposed();
            return (Columns[nColumn].Ordinal);
        }

		/// <summary>
		/// Hooks called around each rebuild; Rows_CheckSync ignores their return values.
		/// </summary>
		protected virtual bool FilterRowsBegin()
		{
			return (true);
		}
		protected virtual bool FilterRowsEnd()
		{
			return (true);
		}
		/// <summary>
		/// Runs after column edits complete. Returning true asks for a row resync, which
		/// Rows_SetSync(false) grants only when AutoSyncRowChanges is true.
		/// </summary>
		protected virtual bool OnSchemaChanged()
		{
			return (false);
		}

		#endregion

		#region Private Methods - Source Event Management
		
        private void Table_ColumnsEditStarted(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Only records how much column syncing is needed; the sync itself waits for EditCompleted,
        /// so a batch of edits is applied once. Removing reads the column at e.Index while it is
        /// still in the collection, which is why Removed needs no work.
        /// </summary>
        private void Table_ColumnChanged(IColumnCollection sender, ColumnChangeEventArgs e)
        {
            switch (e.Change)
            {
                case ColumnChangeType.Added: _bResyncColumns = ViewColumnsSync.Update; break;
                case ColumnChangeType.Changed: _bResyncColumns = ViewColumnsSync.Update; break;
                case ColumnChangeType.Removing: _bResyncColumns = ViewColumnsSync.Update; _rpRows.ColumnDeleted(sender[e.Index]); break;
                case ColumnChangeType.Removed: break;
                case ColumnChangeType.Reset: _bResyncColumns = ViewColumnsSync.Full; _rpRows.ColumnsCleared(); break;
            }
        }
        /// <summary>
        /// Applies the pending column sync first, so OnSchemaChanged sees the updated visible
        /// columns.
        /// </summary>
        private void Table_ColumnsEditCompleted(object sender, EventArgs e)
        {
            Columns_CheckSync(false);
            if (OnSchemaChanged())
            {
                Rows_SetSync(false);
            }
        }

        /// <summary>
        /// The pending level is reset before syncing. Full rebuilds in source order through
        /// SyncAll; Update keeps the user's order through SyncChanges.
        /// </summary>
        private void Columns_CheckSync(bool bForce)
        {
            if (_bResyncColumns != ViewColumnsSync.None || bForce)
            {
                bool bClear = (_bResyncColumns == ViewColumnsSync.Full);
                _bResyncColumns = ViewColumnsSync.None;
                if (bClear)
                {
                    _cvcColumnsActual.SyncAll(false);
                }
                else
                {
                    _cvcColumnsActual.SyncChanges();
                }
            }
        }

        /// <summary>
        /// Mirrors view-list events into the presentation: a visible entry that is added or changed
        /// is added or updated there, and a changed entry that is hidden is removed. Removing drops
        /// the column while the entry can still be read at e.Index.
        /// </summary>
        private void View_ColumnsChanged(IColumnViewCollection sender, ColumnViewChangedEventArgs e)
        {
            switch (e.Change)
            {
                case ColumnViewChangeType.Added:
                    {
                        if (_cvcColumnsActual[e.Index].Visible) InterfaceColumn_Add(e.Index);
                    }
                    break;
                case ColumnViewChangeType.Changed:
                    {
                        if (_cvcColumnsActual[e.Index].Visible)
                        {
                            InterfaceColumn_Add(e.Index);
                        }
                        else
                        {
                            InterfaceColumn_Remove(sender[e.Index].Column);
                        }
                    }
                    break;
                case ColumnViewChangeType.Removing: InterfaceColumn_Remove(sender[e.Index].Column); break;
                case ColumnViewChangeType.Reset: InterfaceColumn_ReloadAll(); break;
            }
        }

        /// <summary>
        /// Places a new column right after the presentation position of the nearest visible entry
        /// before it in the view. Example: in view [A visible, B hidden, C visible], adding C at 2
        /// finds A at 0, whose presentation index is 0, so C is inserted at 1. With no visible
        /// entry before it, the column goes to 0.
        /// </summary>
        private void InterfaceColumn_Add(int nViewIndex)
        {
            Column colAdd = _cvcColumnsActual[nViewIndex].Column;
            if (_cpColumnsInterface.Contains(colAdd)) _cpColumnsInterface.Update(colAdd);
            else
            {
                int nBefore = _cvcColumnsActual.PreviousVisible(nViewIndex - 1);
                int nNew;
                if (nBefore == -1) nNew = 0;
                else nNew = _cpColumnsInterface.IndexOf(_cvcColumnsActual[nBefore].Column) + 1;
                _cpColumnsInterface.Insert(nNew, colAdd);
            }
        }

        private void InterfaceColumn_Remove(Column colRemove)
        {
            _cpColumnsInterface.Remove(colRemove);
        }

        /// <summary>
        /// Events are held while the presentation is cleared and refilled with the visible columns
        /// in view order, then released.
        /// </summary>
        private void InterfaceColumn_ReloadAll()
        {
            _cpColumnsInterface.HoldEvents();
            _cpColumnsInterface.Clear();
            foreach (ColumnView cvCurr in _cvcColumnsActual)
            {
                if (cvCurr.Visible) _cpColumnsInterface.Add(cvCurr.Column);
            }
            _cpColumnsInterface.ReleaseEvents(true);
        }

        /// <summary>
        /// An added row goes in directly only for auto-syncing views, and only if FilterRow accepts
        /// it. Removing always drops the row, and Cleared or Reset mark a full rebuild.
        /// </summary>
        private void Table_RowChanged(IRowCollection sender, RowChangeEventArgs e)
        {
            switch (e.Change)
            {
                case RowChangeType.Added: if (AutoSyncRowChanges() && FilterRow(e.Row)) _rpRows._Add(e.Row); break;
                case RowChangeType.Removing: _rpRows._Remove(e.Row); break;
                case RowChangeType.Cleared: Rows_SetSync(true); break;
                case RowChangeType.Reset: Rows_SetSync(true); break;
            }
        }

        /// <summary>
        /// Only block removals are handled.
        /// </summary>
        private void Table_RowBlockChange(IRowCollection sender, RowBlockChangeEventArgs e)
        {
            switch (e.Change)
            {
                case RowBlockChangeType.Removed: _rpRows._RemoveBlock(e.Rows); break;
            }
        }

        private void Table_CellChanged(ICellCollection sender, CellChangedEventArgs e)
        {
            // A changed value is an update of its row, for listeners that show it.
            CellCollection._SplitCellID(e.CellID, out uint uintColID, out ulong ulngRowID);
            _rpRows._Update(ulngRowID);
        }

        #endregion

        #region Private Methods - Row Synchronization

        /// <summary>
        /// Does nothing when a rebuild is already pending or after dispose. Otherwise the
        /// presentation rows are cleared at once, and the rebuild waits for the next Rows read.
        /// </summary>
        private void Rows_SetSync(bool bForce)
        {
            if (_bResyncRows) return;
            if (_rpRows == null) return;
            if (bForce || AutoSyncRowChanges())
            {
                _bResyncRows = true;
                _rpRows._Clear(false);
            }
        }

        /// <summary>
        /// The flag is cleared before refilling, so a Rows read made during the rebuild does not
        /// start another one. Rows are added in table order, each only if FilterRow accepts it, and
        /// presentation events are held until the end.
        /// </summary>
        private bool Rows_CheckSync()
        {
			if (!_bResyncRows) return (false);

			Row rowCurr;
			RowCollection rcSource = _tblSource.Rows;
			
			_bResyncRows = false;
            _rpRows.HoldEvents();
            _rpRows._Clear(true);

			FilterRowsBegin();
            for (int nSync = 0; nSync < rcSource.Count; nSync++)
            {
                rowCurr = rcSource[nSync];
                if (FilterRow(rowCurr))
                {
                    _rpRows._Add(rowCurr);
                }
            }
			FilterRowsEnd();
			_rpRows.ReleaseEvents(true);
            return (true);
        }

        #endregion
    }
}
