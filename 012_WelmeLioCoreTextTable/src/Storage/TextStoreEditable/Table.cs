using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using WelmeLio.Core.TextTable.Storage.Shared;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Capture;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Capture.Interface;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Shared;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Views;

namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable
{
	/// <summary>Cell store for holding and interacting with plain text documents.</summary>
	public class Table : IReportSource, ICellSource, ICellStore, IDisposable
	{
		#region Constructors, Initializers
		/// <summary>Initialize a table.</summary>
		public Table() : this(0) { }
		
		/// <summary>Factory producing unique row IDs.</summary>
		private readonly IDFactory _idFactory = new IDFactory();
		
		/// <summary>Initialize a table with predefined column headers.</summary>
		/// <param name="intColumnCount">Number of columns in table.</param>
		public Table(int intColumnCount) {
			// Rows are created before columns here, while the copy constructor creates columns
			// first.
			_rcRows = new RowCollection(this);
			_ccColumns = new ColumnCollection(this, intColumnCount);
			_ccCells = new CellCollection();
		}
		
		/// <summary>Initialize a table as a deep copy of another data table.</summary>
		/// <param name="tblCopy">Table to copy.</param>
		private Table(Table tblCopy) {
			_ccColumns = new ColumnCollection(this, tblCopy._ccColumns);
			_rcRows = new RowCollection(this, tblCopy._rcRows);
			_ccCells = new CellCollection(tblCopy._ccCells);
			_docummentID = tblCopy._docummentID;
			// The ID factory is synced with the source so that new rows in the clone do not reuse
			// IDs already held by copied rows.
			_idFactory.Sync(tblCopy._idFactory);
		}
		
		/// <summary>Initialize a table with the columns of another column collection.</summary>
		/// <param name="ccCopy">Columns to copy.</param>
		/// <remarks>IE: Used for schema clone.</remarks>
		public Table(IColumnCollection ccCopy) {
			// Schema copy: the columns are copied, but no rows or cells are.
			_rcRows = new RowCollection(this);
			_ccColumns = new ColumnCollection(this, ccCopy);
			_ccCells = new CellCollection();
		}
		#endregion
		#region IDisposable Support

		/// <summary>Disposed fields.</summary>
		private bool _bDisposed = false;
		
		/// <summary>Dispose of this object.</summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		
		/// <summary>Clean resources.</summary>
		/// <param name="bDisposing">True to dispose.</param>
		protected virtual void Dispose(bool bDisposing)
		{
			if (!_bDisposed) {
				if (bDisposing) {
					// Fields are only dropped, never disposed; any later access through a checked
					// property throws ObjectDisposedException.
					_ccColumns = null;
					_rcRows = null;
					_ccCells = null;
					_docummentID = null;
				}
			}
			// Set on every call, even a repeat, so a second Dispose does nothing further.
			_bDisposed = true;
		}
		
		/// <summary>True if disposed.</summary>
		protected bool _Disposed => _bDisposed;
		
		/// <summary>Check for Disposing, and throw an exception if disposed.</summary>
		protected void _CheckDisposed() {if (_bDisposed) throw new ObjectDisposedException(GetType().Name);}
		
		/// <summary>Dispose of this object.</summary>
		~Table() {Dispose(false);}

		#endregion
		#region Data Members

		/// <summary>Document ID.</summary>
		private string _docummentID;
		
		/// <summary>Column collection.</summary>
		private ColumnCollection _ccColumns;
		
		/// <summary>Row collection.</summary>
		private RowCollection _rcRows;
		
		/// <summary>List of Cell objects. Has a time and space savings for sparse matrices.</summary>
		private CellCollection _ccCells;

		/// <summary>Capture of changes in progress.</summary>
		private IEditCaptureInt _ecUpdated;

		/// <summary>True while reversing changes.</summary>
		private bool _bReversingChanges;
		#endregion Data Members
		#region Properties
		/// <summary>Document ID.</summary>
		public string DocumentID {
			get => _docummentID;
			set {
				// Null and empty both store null, so the getter never returns an empty ID.
				if (string.IsNullOrEmpty(value)) _docummentID = null;
				else {
					var strRef = value;
					// Only ASCII letters, digits and hyphens are kept; "ab_1 2" becomes "ab12". If
					// every character is stripped, the ID ends up as an empty string, not null.
					_docummentID = Regex.Replace(strRef, "[^A-Za-z0-9-]", string.Empty);
				}
			}
		}
		
		/// <summary>ID Factory to create new rows.</summary>
		IDFactory ICellStore.IDFactory => _idFactory;
		
		/// <summary>The source of the cells.</summary>
		IReportSource IReportSource.Source => this;

		/// <summary>Get the column collection.</summary>
		public ColumnCollection Columns {
			get {
				_CheckDisposed();
				return _ccColumns;
			}
		}

		/// <summary>Get the column collection.</summary>
		IColumnCollection ICellSource.Columns => Columns;

		/// <summary>Get the row collection.</summary>
		public RowCollection Rows {
			get {
				_CheckDisposed();
				return _rcRows;
			}
		}

		/// <summary>Get the row collection.</summary>
		IRowCollection ICellSource.Rows => Rows;

		/// <summary>Get the Cell collection.</summary>
		internal CellCollection Cells {
			get {
				_CheckDisposed();
				return _ccCells;
			}
		}

		/// <summary>Get the Cell collection.</summary>
		CellCollection ICellStore.Cells => Cells;

		/// <summary>Returns a count of the number of individual non-null strings that are in the matrix.</summary>
		public int CellsUsed {
			get {
				_CheckDisposed();
				return _ccCells.Count;
			}
		}

		/// <summary>Returns a count of the number of changes that have occured with rows, columns and cells.</summary>
		public int ChangeCount {
			get {
				_CheckDisposed();
				// Sum of the three change counters; ResetDirty sets all three back to zero.
				return _rcRows.ChangeCount + _ccColumns.ChangeCount + _ccCells.ChangeCount;
			}
		}

		/// <summary>Count of changes to table structure.</summary>
		public int StructureChangeCount {
			get {
				_CheckDisposed();
				// Cell edits are left out, so only row and column changes count toward structure.
				return _rcRows.ChangeCount + _ccColumns.ChangeCount;
			}
		}

		/// <summary>Get the value of a cell by Matrix location.</summary>
		public string this[int nRow, int nColumn] {
			get {
				_CheckDisposed();
				var colRef = _ccColumns[nColumn];
				var rowRef = _rcRows[nRow];
				return _ccCells[colRef, rowRef];
			}
			set {
				_CheckDisposed();
				var colRef = _ccColumns[nColumn];
				var rowRef = _rcRows[nRow];
				_ccCells[colRef, rowRef] = value;
			}
		}

		/// <summary>Get value of cell by numeric row location and Column.</summary>
		/// <param name="nRow">Index of row.</param>
		/// <param name="column">The column to retrieve cell by.</param>
		public string this[int nRow, Column column] {
			get {
				_CheckDisposed();
				var rowRef = _rcRows[nRow];
				return _ccCells[column, rowRef];
			}
			set {
				_CheckDisposed();
				var rowRef = _rcRows[nRow];
				_ccCells[column, rowRef] = value;
			}
		}

		/// <summary>Get the value of a cell by Row, Column.</summary>
		public string this[IRowEx row, IColumnEx column] {
			get {
				_CheckDisposed();
				return _ccCells[column, row];
			}
			set {
				_CheckDisposed();
				_ccCells[column, row] = value;
			}
		}

		/// <summary>
		/// Get value of cell by IDs.
		/// </summary>
		/// <param name="row">Row ID to get.</param>
		/// <param name="column">Column to get.</param>
		public string this[ulong row, uint column] {
			get {
				_CheckDisposed();
				return _ccCells[column, row];
			}
		}
		#endregion Properties
		#region Update Cell Method
		/// <summary>
		/// Internal check for changing cell structure. IE: Do not record in cell change
		/// log if updating cell by matrix undo reverse.
		/// </summary>
		internal bool ReversingChanges {
			get => _bReversingChanges;
			set => _bReversingChanges = value;
		}
		#endregion
		#region Capture
		/// <summary>
		/// Begin capturing changes for an undo event.
		/// </summary>
		public void BeginCapture()
		{
			_CheckDisposed();
			// Captures do not nest; a second Begin throws until Close or End is called.
			if (_ecUpdated != null) throw new ReadOnlyException("Capture already in progress.");
			_ecUpdated = CaptureFactory.CreateCapture(this);
		}

		/// <summary>
		/// Close Capture.
		/// </summary>
		public void CloseCapture()
		{
			_CheckDisposed();
			// Unlike EndCapture, closing with no capture in progress is silently ignored.
			if (_ecUpdated == null)
				return;
			// The capture is ended but not handed back, so its contents are dropped.
			_ecUpdated.EndCapture();
			_ecUpdated = null;
		}

		/// <summary>
		/// End the capture.
		/// </summary>
		/// <returns>Captured changes.</returns>
		public IEditCapture EndCapture()
		{
			_CheckDisposed();
			if (_ecUpdated == null) throw new ArgumentNullException("No capture in progress.");
			_ecUpdated.EndCapture();
			var ecUpdated = _ecUpdated;
			_ecUpdated = null;
			return ecUpdated;
		}

		/// <summary>
		/// Reorder the Rows in this table to match another object.
		/// </summary>
		public void AlignRows(ICellSource rsFrom)
		{
			var rrcExist = rsFrom.Rows;
			// Rows are reordered only when the other source exposes a row collection.
			if (rrcExist != null) _rcRows.AlignOrder(rrcExist);
		}

		/// <summary>
		/// Clear Rows, Columns and Cells.
		/// </summary>
		public void Clear()
		{
			_CheckDisposed();
			// Rows are cleared first, which also empties the cells, before any columns are
			// removed.
			_rcRows.Clear();
			try {
				_ccColumns.BeginEdit();
				_ccColumns.Clear();
			}
			finally {
				// EndEdit runs even if Clear throws, so the column collection is never left in
				// edit mode.
				_ccColumns.EndEdit();
			}

			// Reset ID host.
			_idFactory.Reset();
		}

		/// <summary>
		/// Empty all rows from this table, but do not remove columns from table.
		/// </summary>
		public void Empty()
		{
			_CheckDisposed();
			_rcRows.Clear();
		}

		/// <summary>
		/// True if this table is empty.
		/// </summary>
		public bool IsEmpty()
		{
			_CheckDisposed();

			// This is empty.
			return _ccCells.Count == 0 && _rcRows.Count == 0 && _ccColumns.Count == 0;
		}

		/// <summary>
		/// True if this table has changed.
		/// </summary>
		public bool IsDirty()
		{
			_CheckDisposed();

			// It is dirty.
			return _ccCells.ChangeCount > 0 || _rcRows.ChangeCount > 0 || _ccColumns.ChangeCount > 0;
		}

		/// <summary>
		/// Force a change count in this table.
		/// </summary>
		public void SetDirty()
		{
			_CheckDisposed();
			// Bumps only the cell counter, which is enough to make IsDirty return true.
			_ccCells.ChangeCount++;
		}

		/// <summary>
		/// Reset the dirty flag.
		/// </summary>
		/// <returns>Changes previously pending.</returns>
		public int ResetDirty()
		{
			_CheckDisposed();
			var intChangePending = _ccCells.ChangeCount + _rcRows.ChangeCount + _ccColumns.ChangeCount;
			_ccCells.ChangeCount = 0;
			_rcRows.ChangeCount = 0;
			_ccColumns.ChangeCount = 0;
			return intChangePending;
		}

		/// <summary>
		/// Clone this Table.
		/// </summary>
		/// <returns>New Table that is a copy of this one.</returns>
		public Table Clone()
		{
			_CheckDisposed();
			return new Table(this);
		}

		/// <summary>
		/// Create a copy of data table with the same column structure but no row data.
		/// </summary>
		/// <returns>Cloned Data Table.</returns>
		public Table SchemaClone()
		{
			_CheckDisposed();
			return new Table(_ccColumns);
		}

		/// <summary>
		/// Create a copy of column collection.
		/// </summary>
		/// <returns>Cloned Data Table.</returns>
		public ColumnCollection CopyColumns()
		{
			_CheckDisposed();
			// No owner is given, so the copied columns are not attached to any table.
			return new ColumnCollection(null, _ccColumns);
		}

		/// <summary>
		/// Copy only data (including column headers from another table.)
		/// </summary>
		/// <param name="tblSource">Table to duplicate.</param>
		public void CopyDataFrom(IReportSource tblSource)
		{
			_CheckDisposed();

			// Copy a table into this table.
			_rcRows.Clear();
			try {
				_ccColumns.BeginEdit();
				_ccColumns.AddSync(tblSource.Columns);
			}
			finally {
				_ccColumns.EndEdit();
			}

			_rcRows.CopyFrom(tblSource.Rows);
		}

		/// <summary>Copy data only from another table.</summary>
		/// <param name="tblSource">A table to move data from.</param>
		public void TransferDataFrom(CellBlock tblSource)
		{
			_CheckDisposed();
			try {
				_ccColumns.BeginEdit();
				_ccColumns.AddSync(tblSource.Columns);
			}
			finally {
				_ccColumns.EndEdit();
			}

			// Cells are moved before rows; the source's data is emptied rather than copied.
			_ccCells.MoveFrom(tblSource.Cells);
			_rcRows.MoveFrom(tblSource.Rows);
			// The ID factory is synced with the source's, so rows created after the transfer do
			// not collide with the rows brought in.
			_idFactory.Sync(tblSource.IDFactory);
		}

		/// <summary>Replace the cell contents by moving another cell chunk.</summary>
		/// <param name="cellChunk">The chunk to move from.</param>
		public void ApplyCellChunk(CellChunk cellChunk)
		{
			// No disposal check is made here, unlike the other members.
			_ccCells.MoveFrom(cellChunk);
		}

		/// <summary>Create a new, empty row.</summary>
		public Row CreateRow()
		{
			_CheckDisposed();
			return new Row(this);
		}

		/// <summary>Create a new row, with cells a copy of another row..</summary>
		/// <param name="rowDuplicate">The row to copy cells from.</param>
		public Row CreateRow(Row rowDuplicate)
		{
			_CheckDisposed();
			var rowNew = new Row(this);
			// Only the cells are copied; the new row gets a fresh ID and is not added to Rows.
			_ccCells.DuplicateRow(_ccColumns, rowDuplicate, rowNew);
			return rowNew;
		}

		/// <summary>Create a row with specified ID.</summary>
		/// <param name="lngID">ID to use.</param>
		/// <remarks>Only for use by this library item. Incorrect use will break the text.</remarks>
		internal Row _CreateRow(ulong lngID)
		{
			_CheckDisposed();
			// The caller supplies the ID, so the IDFactory is not consulted and duplicate IDs are
			// possible.
			return new Row(this, lngID);
		}

		/// <summary>Create a Simple view of this table. Utility method.</summary>
		public ViewTable CreateSimpleView()
		{
			_CheckDisposed();
			return new ViewTable(this);
		}
		#endregion Utility
	}
}
