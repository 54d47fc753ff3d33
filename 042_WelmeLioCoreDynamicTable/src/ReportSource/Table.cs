using System;
using System.Data;
using WelmeLio.Core.DynamicTable;
using WelmeLio.Core.DynamicTable.Interfaces;
using WelmeLio.Core.DynamicTable.ReportSource.Capture;
using WelmeLio.Core.DynamicTable.ReportSource.Views;
using WelmeLio.Core.DynamicTable.Extensions;
using WelmeLio.Core.DynamicTable.CellOperation;

namespace WelmeLio.Core.DynamicTable.ReportSource
{
    /// <summary>
    /// TableSource is the owner of data.
    /// The columns, rows and cells are the objects
    /// which hold the data.
    /// The table can be cleared in single step
    /// without iterating through any rows, columns
    /// or cells.
    /// When data sources are changed the data
    /// also gets updated and changes
    /// are seamlessly propagated through.
    /// For incremental rebuilds it maintains a 
    /// structure changed count
    /// for columns and rows with a total count
    /// as well as for data a inner change on all
    /// events.
    /// </summary>
    /// <remarks>
    /// This is a source structure collecting the data.
    /// The data itself is model-less and independent.
    /// </remarks>
    public class Table: IDisposable, IReportSource, ICellStore
    {
        /// <summary>
        /// A name of the collection
        /// </summary>
        private string _strName = string.Empty;

        /// <summary>
        /// Once this is set it is never cleared, so every guarded member throws after Dispose.
        /// </summary>
        private bool _bDisposed;
        /// <summary>
        /// The available columns
        /// </summary>
        private ColumnCollection _ccColumns;
        
        /// <summary>
        /// Rows of the dynamic data
        /// </summary>
        private RowCollection _rcRows;
        
        /// <summary>
        /// Block of cells of a grid
        /// </summary>
        private CellCollection _ccCells;

        /// <summary>
        /// Capture mechanism to track deltas
        /// </summary>
        private EditCapture _ecUpdated;

        private bool _bReversingChanges;

        public Table() : this( 0 )
        {
        }

        /// <summary>
        /// Construction
        /// </summary>
        /// <param name="intColumnCount"></param>
        public Table( int intColumnCount )
        {
            _rcRows = new RowCollection( this );
            _ccColumns = new ColumnCollection( this, intColumnCount );
            _ccCells = new CellCollection();
        }

        /// <summary>
        /// Creation through cloning
        /// </summary>
        /// <param name="tblCopy"></param>
        private Table( Table tblCopy )
        {
            // Columns are copied before rows, because rows copied into this table may depend on
            // its columns already being present.
            _ccColumns = new ColumnCollection( this, tblCopy._ccColumns );
            _rcRows = new RowCollection( this, tblCopy._rcRows );
            // Cells are copied after the rows, which matches the order of the cloned parts.
            _ccCells = new CellCollection( tblCopy._ccCells );
        }

        /// <summary>
        /// Copy columns from a collection
        /// </summary>
        /// <param name="ccCopy"></param>
        public Table( ColumnCollection ccCopy )
        {
            _rcRows = new RowCollection( this );
            _ccColumns = new ColumnCollection( this, ccCopy );
            _ccCells = new CellCollection();
        }

        #region -- destructor/ disposal --
        /// <summary>
        /// dispose table content
        /// </summary>
        public void Dispose()
        {
            Dispose( true );
            GC.SuppressFinalize( this );
        }


        protected virtual void Dispose( bool bDisposing )
        {
            // Collections are dropped only on an explicit Dispose, but the disposed flag is set on
            // either path.
            if( ! _bDisposed )
                if( bDisposing )
                {
                    _strName = string.Empty;
                    _ccColumns = null;
                    _rcRows = null;
                    _ccCells = null;
                }

            _bDisposed = true;
        }

        protected bool _Disposed
        {
            get { return _bDisposed; }
        }

        protected void _CheckDisposed()
        {
            if( _bDisposed )
                throw new ObjectDisposedException( this.GetType().Name );
        }

        ~Table()
        {
            Dispose( false );
        }
        #endregion


        #region -- External Properties --
        public string Name
        {
            get
            {
                _CheckDisposed();
                return _strName;
            }
            set
            {
                _CheckDisposed();
                if( !object.Equals( _strName, value ) )
                {
                    _strName = value;
                    OnNameChanged();
                }
            }
        }

        IReportSource IReportSource.Source
        {
            get { return this; }
        }

        /// <summary>
        /// Get the column collection
        /// </summary>
        public ColumnCollection Columns
        {
            get { _CheckDisposed(); return _ccColumns; }
        }

        IColumnCollection ICellSource.Columns
        {
            get { return this.Columns; }
        }

        public RowCollection Rows
        {
            get { _CheckDisposed(); return _rcRows; }
        }

        IRowCollection ICellSource.Rows
        {
            get { return this.Rows; }
        }

        /// <summary>
        /// Returns the cells block
        /// </summary>
        internal CellCollection Cells
        {
            get
            {
                _CheckDisposed();
                return _ccCells;
            }
        }

        CellCollection ICellStore.Cells
        {
            get { return Cells; }
        }

        /// <summary>
        /// Return the number of cells used
        /// </summary>
        public int CellsUsed
        {
            get
            {
                _CheckDisposed();
                return _ccCells.Count;
            }
        }

        /// <summary>
        /// The number of structure changes to
        /// select
        /// </summary>
        public int StructureChangeCount
        {
            get
            {
                _CheckDisposed();
                // This is the sum of the row and column counters. Cell edits do not change it,
                // while IsDirty does count them.
                return _rcRows.ChangeCount + _ccColumns.ChangeCount;
            }
        }

        public object this[int nRow, int nColumn]
        {
            get
            {
                _CheckDisposed();

                // Positions are turned into a Column and a Row first, so invalid indexes throw
                // from those collections, not from the cell store.
                return _ccCells[_ccColumns[ nColumn ], _rcRows[ nRow ] ];
            }
            set
            {
                _CheckDisposed();
                _ccCells[ _ccColumns[nColumn], _rcRows[nRow] ] = value;
            }
        }

        public object this[int nRow, Column column]
        {
            get
            {
                _CheckDisposed();

                return _ccCells[column, _rcRows[nRow] ];
            }
            set
            {
                _CheckDisposed();
                _ccCells[column, _rcRows[nRow] ] = value;
            }
        }

        public object this[Row row, Column column]
        {
            get
            {
                _CheckDisposed();

                return _ccCells[column, row];
            }
            set
            {
                _CheckDisposed();
                _ccCells[column, row] = value;
            }
        }

        internal bool ReversingChanges
        {
            get { return _bReversingChanges; }
            set { _bReversingChanges = value; }
        }
        #endregion

        #region -- Table Events --

        private event EventHandler _eventNameChanged;

        public event EventHandler NameChanged
        {
            add { _eventNameChanged += value; }
            remove { _eventNameChanged -= value; }
        }

        protected internal virtual void OnNameChanged()
        {
            if( _eventNameChanged != null )
                _eventNameChanged(this, EventArgs.Empty);
        }
        #endregion

        #region -- Respond to view events -----
        /// <summary>
        /// Prepare the table for capture
        /// </summary>
        public void BeginCapture()
        {
            _CheckDisposed();

            // Only one capture may be active at a time, and a second BeginCapture throws until
            // EndCapture is called.
            if( _ecUpdated != null )
                throw new ReadOnlyException( "Capture already in progress." );
            _ecUpdated = new EditCapture( this );
        }

        /// <summary>
        /// Capture the table for modifications
        /// </summary>
        /// <returns></returns>
        public EditCapture EndCapture()
        {
            _CheckDisposed();

            if( _ecUpdated == null )
                throw new ArgumentNullException( "No capture in progress." );
            // The capture is detached before it is returned, so a new capture can begin right
            // away.
            _ecUpdated.EndCapture();
            EditCapture ecNew = _ecUpdated;
            _ecUpdated = null;
            return ecNew;
        }
        #endregion

        /// <summary>
        /// aligns the rows between two Tables, both
        /// should have the same row content with the same
        /// ids, this happens after a copy
        /// </summary>
        /// <param name="rsFrom"></param>
        public void AlignRows( ICellSource rsFrom )
        {
            Core.Collections.Interfaces.IIdenifiableCollection<ulong, Row> rcFrom = rsFrom.Rows; ;
            if( rcFrom != null )
                _rcRows.AlignOrder( rcFrom );
        }

        /// <summary>
        /// Clear everything
        /// and start again
        /// </summary>
        public void Clear()
        {
            _CheckDisposed();

            // Rows are cleared first, and this also clears all cells, so no cells are left
            // pointing at columns that are about to be removed.
            _rcRows.Clear();
            try
            {
                // BeginEdit is inside the try block, so EndEdit runs even if BeginEdit throws.
                _ccColumns.BeginEdit();
                _ccColumns.Clear();
            }
            finally
            {
                _ccColumns.EndEdit();
            }
        }

        /// <summary>
        /// Empty all the cells
        /// ready to get another grid
        /// </summary>
        public void Empty()
        {
            _CheckDisposed();

            // Only rows and cells are cleared here, and the columns stay in place.
            _rcRows.Clear();
        }

        /// <summary>
        /// Returns if there are any columns, rows and cells
        /// </summary>
        /// <returns></returns>
        public bool IsEmpty()
        {
            _CheckDisposed();
            return _ccCells.Count == 0 && _rcRows.Count == 0 && _ccColumns.Count == 0;
        }

        /// <summary>
        /// Are things changed
        /// </summary>
        /// <returns></returns>
        public bool IsDirty()
        {
            _CheckDisposed();
            return _ccCells.ChangeCount > 0 || _rcRows.ChangeCount > 0  || _ccColumns.ChangeCount > 0;
        }

        public void SetDirty()
        {
            _CheckDisposed();
            // The cell counter is bumped because IsDirty treats any counter above zero as dirty.
            _ccCells.ChangeCount++;
        }

        public void ResetDirty()
        {
            _CheckDisposed();
            // All three counters are set to zero, so IsDirty returns false until the next change.
            // StructureChangeCount also restarts from zero.
            _ccCells.ChangeCount = 0;
            _rcRows.ChangeCount = 0;
            _ccColumns.ChangeCount = 0;
        }

        /// <summary>
        /// Clone a table
        /// </summary>
        /// <returns>cloned table</returns>
        public Table Clone()
        {
            _CheckDisposed();
            return new Table( this );
        }

        /// <summary>
        /// Only copies the columns, but not the rows
        /// </summary>
        /// <returns></returns>
        public Table SchemaClone()
        {
            _CheckDisposed();
            return new Table( _ccColumns );
        }

        /// <summary>
        /// Only copies the columns, but not the rows
        /// </summary>
        /// <returns></returns>
        public ColumnCollection CopyColumns()
        {
            _CheckDisposed();
            // The copy is given no owner table.
            return new ColumnCollection( null, _ccColumns );
        }

        /// <summary>
        /// Replace the content of the table
        /// with that from another. THe original
        /// table is empty after the operation.
        /// </summary>
        /// <param name="tblSource"></param>
        internal void TransferDataFrom( Table tblSource )
        {
            _CheckDisposed();

            try
            {
                _ccColumns.BeginEdit();
                // Columns are synchronised first, so the cells and rows moved next can find their
                // columns in this table.
                _ccColumns.AddSync( tblSource._ccColumns );
            }
            finally
            {
                _ccColumns.EndEdit();
            }
            // Cells are moved before rows, and the source ends up empty.
            _ccCells.MoveFrom( tblSource._ccCells );
            _rcRows.MoveFrom( tblSource._rcRows );
        }

        /// <summary>
        /// Load the content of a dived block into the ILP
        /// </summary>
        /// <param name="tblSource"></param>
        public void TransferDataFrom( CellBlock tblSource )
        {
            _CheckDisposed();

            try
            {
                _ccColumns.BeginEdit();
                _ccColumns.AddSync( tblSource.Columns );
            }
            finally
            {
                _ccColumns.EndEdit();
            }
            _ccCells.MoveFrom( tblSource.Cells );
            _rcRows.MoveFrom( tblSource.Rows );
        }

        /// <summary>
        /// Apply changes to a set of columns
        /// </summary>
        /// <param name="ccChanges"></param>
        /// <returns>true if changes affect table structure</returns>
        /// <remarks>
        /// Column Names are ReadOnly
        /// Column Data Type can only go from Value to Unknown
        /// Ordinal is out of scope - all in place
        /// Visible can be changed any time
        /// The classification of the application of changes
        /// happens here:
        ///   Restrictions on columns - those columns
        ///    with an altered name force new column create.
        ///    changed types are forced to string.
        ///    and those that change are forced to 
        ///    DataType.Unknown, which may not effect
        ///    the content.
        ///   Synchronise the changes. Two modes - view or source.
        ///    imaging viewing an excel spread sheet in a datagrid form
        ///    the view is - one-way.
        ///    Imaging updating details in a table, like sales data,
        ///    the view is - two-way.
        /// Note visibility.
        /// The operation of a view is to make the data a grid.
        /// there are two conditions which are not completely
        /// comparable, one is the visibility can be set and hence
        /// grids can become subsets of the main table - the results
        /// offer a stored feature - for example - temporarily upload
        /// a set of major data, apply a rule, and the data shows what
        /// it the result, subsets of the results are largely significant.
        /// the second is that the view changes go (almost always one way)
        /// back to the source. the degradation of information, regain of
        /// visibility, extraction of rules, some manipulation, some
        /// editing, to and from the source, is what this is about.
		/// 
		/// do we need ordinals - mabye not, not for query result
		/// visibility is of passing significance only.
		/// for view the opposite is partly true, as you may add columns
		/// but not remove, visibility being of passing significance too.
		/// we don't really need ordinals, columns are indexed, anyway.
		/// so only data types are applied from the view,
        /// and changes to columns are filtered for name change.
        /// the changes then are restricted to type.
        /// 
		/// however what happens in a temporary tableset, or temporary 
		/// view - and we assume that the order is significance and might
		/// correspond for the source's order - well not the visibility.
        /// we clone from the source any time a view is regenerated - all 
        /// columns are available
        /// it would be better for views to index their columns, or at least
        /// indicate the disconnection between view columns and source columns
        /// so the viewtable should not be cleared in this respect, its contents
        /// just disappear when updated.
		/// 
		/// and a further problem is with this new notion of copying back and forth
		/// the changed columns notion is getting lost in the new table.
		/// 
		/// but this first is for source only, the view is not an issue.
		/// 
		/// a reminder is that views can also be filtered. The system
		/// of the view manipulating the source leads to a quite specific
		/// range of conditions and events. Read-only views are also not an
		/// issue, and neither are add-only views.
        /// </remarks>
		public bool ApplyColumnChanges( ColumnCollection ccChanges )
		{
			_CheckDisposed();

			Column colOriginal;
            Column colChange;
            int intOriginalOrdinal;
            int intChangeOrdinal;
            //
			// Figure which columns need structural change
			System.Collections.Generic.List<Column> aColRemoveList = new System.Collections.Generic.List<Column>();
			System.Collections.Generic.List<Column> aColUpdateList = new System.Collections.Generic.List<Column>();
			int nStructChanges = 0;
			int nVisualChanges = 0;

		    for( int ndxCol = 0; ndxCol < _ccColumns.Count; ndxCol++ )
		    {
			    colOriginal = _ccColumns[ ndxCol ];
			    // Columns are matched through the change set's IndexOf, and the position found is
			    // also treated as the column's new ordinal.
			    intOriginalOrdinal = ccChanges.IndexOf( colOriginal );
                if( intOriginalOrdinal != -1 )
			    {
                    colChange = ccChanges[intOriginalOrdinal];

				    Column.Difference diffCol = colOriginal.GetDifference( colChange );
				    if( diffCol == Column.Difference.Visual )
				    {
					    nVisualChanges++;
				    }
				    else if( diffCol == Column.Difference.Structure )
				    {
					    // add to a list of columns rebuild list
					    aColUpdateList.Add( colChange );
					    nStructChanges++;
				    }
				    else
				    {
					    // add to a look up list this represents no change
					    if( intOriginalOrdinal != colOriginal.Ordinal )
						    nVisualChanges++;
				    }
			    }
			    else
			    {
				    // add to a list of removed columns
				    aColRemoveList.Add( colOriginal );
				    nStructChanges++;
			    }
		    }

		    for( int ndxNew = 0; ndxNew < ccChanges.Count; ndxNew++ )
		    {
			    colOriginal = ccChanges[ ndxNew ];
                intChangeOrdinal = _ccColumns.IndexOf(colOriginal);
                // A column that exists only in the change set is counted as visual. It is created
                // later by SetFrom, and no cell conversion is done for it.
                if ( intChangeOrdinal == -1 )
			    {
				    // add to a list of new columns, potentially order changes too
				    // change view
				    nVisualChanges++;
			    }
		    }

		    if( nStructChanges > 0 )
		    {
			    object aChange;
			    object aConvert;

			    for( int nTRow = 0; nTRow < _rcRows.Count; nTRow++ )
			    {
                    Row rowUsing = _rcRows[nTRow];
                    // remove columns
                    _ccCells.Remove(aColRemoveList, rowUsing);

				    // adjusted type
				    foreach( Column changedType in aColUpdateList )
				    {
                        aChange = _ccCells[changedType, rowUsing];
					    // If the value cannot be converted to the changed type it is stored as its
					    // string form, so no cell is left with the old type. A null cell would
					    // throw at ToString.
					    bool bTypeConvert = changedType.TryConvertType( aChange, out aConvert );

					    if( bTypeConvert )
                            _ccCells[changedType, rowUsing] = aConvert;
					    else
                            _ccCells[changedType, rowUsing] = aChange.ToString();
				    }
			    }
		    }

		    // update from the collection -  
			// This is probably a bogus test - calling this more
			// frequently is
			// probably mildly better than costly (compared to obscure error)
            if ( nStructChanges > 0 || nVisualChanges > 0 )
            {
                try
                {
                    _ccColumns.BeginEdit();
                    // The column set is replaced only after the cells have been converted, so the
                    // conversion reads values using the old column keys.
                    _ccColumns.SetFrom(ccChanges);
                }
                finally
                {
                    _ccColumns.EndEdit();
                }
            }
                
			// True when any structural or visual change was found. An identical change set leaves
			// the columns untouched.
			return( nStructChanges > 0 || nVisualChanges > 0 );
		}
        #region -- Factory Generation --
        /// <summary>
        /// Create a new ITableSource _aligned_ row
        /// Align adds cells instantly
        /// Add initialisation arguments as required
        /// </summary>
        /// <returns>A row, which may use GetHashCode.</returns>
        public Row CreateRow()
        {
            _CheckDisposed();
            return new Row( this );
        }

        /// <summary>
        /// Create a new ITableSource _aligned_ row
        /// Duplicate cell content of original row
        /// </summary>
        /// <returns>The row</returns>
        /// <remarks>Add initialisation arguments as required</remarks>
        public Row CreateRow( Row rowDuplicate )
        {
            _CheckDisposed();

            Row rNew = new Row( this );
            // The new row's cells are copied for every column, but the row is not added to Rows.
            _ccCells.DuplicateRow( _ccColumns, rowDuplicate, rNew );

            return rNew;
        }

        /// <summary>
        /// Using view factory!
        /// Better at raw data level!
        /// Prefer external over interface views
        /// (for production code at least)
        /// </summary>
        /// <returns></returns>
        public ViewTable CreateSimpleView()
        {
            _CheckDisposed();
            return new ViewTable( this );
        }
        #endregion
    }
}
