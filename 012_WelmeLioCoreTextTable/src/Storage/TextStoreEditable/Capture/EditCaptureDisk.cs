/*
 * Records edits made to a Table into files on disk so they can be undone later. The constructor
 * subscribes to the table's column, row and cell events and opens a CaptureWriter in a folder for
 * this edit. Row and cell events then append records through that writer and increase counters,
 * while column edits are kept as an in-memory snapshot. EndCapture detaches the handlers and
 * closes the writer, and it must come before ReverseChanges. ReverseChanges opens a CaptureReader
 * on the same folder, replays the records backwards under a new capture and returns that capture.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Capture.Helper;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Capture.Interface;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Capture.Model;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Events;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;

namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Capture
{
	internal sealed class EditCaptureDisk : IEditCaptureInt
	{
		private readonly Table _tblMonitor;
		/// <summary>
		/// True from construction until EndCapture; ReverseChanges refuses to run while it is set.
		/// </summary>
		private bool _bCapturing = true;
		private readonly ulong _editID;
		/// <summary>
		/// Column state copied at the first column edit start; null when no column edit has left
		/// the columns different from it.
		/// </summary>
		private ColumnCollection _ccSnapShot;
		private int _intColumnChangeCount = 0;
		private int _intRowChangeCount = 0;
		private int _intCellChangeCount = 0;

		private readonly string _dataPath;
		private CaptureWriter _captureWriter;
		private CaptureReader _captureReader;
		/// <summary>
		/// Set at EndCapture when the writer reports errors; it makes every count read zero and
		/// makes ReverseChanges return null.
		/// </summary>
		private bool _captureFailed;

		internal EditCaptureDisk ( Table tableMonitor )
		{
			_tblMonitor = tableMonitor;
			_editID = CaptureFactory.NextEditID();
			_tblMonitor.Columns.EditStarted += this.Columns_EditStarted;
			_tblMonitor.Columns.EditCompleted += this.Columns_EditCompleted;
			_tblMonitor.Columns.ColumnChange += this.Columns_ColumnChange;
			_tblMonitor.Rows.RowChange += this.Row_Changed;
			_tblMonitor.Rows.RowBlockChange += this.Row_BlockChange;
			_tblMonitor.Cells.CellChanged += this.Cells_CellChanged;

			// The folder is the capture root, then the document ID when the table has one, then
			// the edit ID padded to six digits. For example, edit 42 of document D goes to
			// root\D\000042, so each capture gets its own folder.
			_dataPath = string.IsNullOrEmpty ( _tblMonitor.DocumentID )
			            	? $"{CaptureFactory.CapturePathRoot}\\{_editID:000000}"
			            	: $"{CaptureFactory.CapturePathRoot}\\{tableMonitor.DocumentID}\\{_editID:000000}";
			_captureWriter = new CaptureWriter ( _dataPath );
		}

		public int ChangeCount => _captureFailed ? 0 : _intColumnChangeCount + _intRowChangeCount + _intCellChangeCount;

		#region Schema changes

		public int ColumnChangeCount => _captureFailed ? 0 : _intColumnChangeCount;

		public int RowChangeCount => _captureFailed ? 0 : _intRowChangeCount;

		public int CellChangeCount => _captureFailed ? 0 : _intCellChangeCount;

		#endregion

		#region IEditCaptureInt

		/// <summary>
		/// These interface members read through _captureReader, which exists only while
		/// ReverseChanges runs, so they are usable only from calls made during a reversal, such as
		/// Cells.CaptureApply(this).
		/// </summary>
		IEnumerable<CellRec> IEditCaptureInt.CellChanges () => _captureReader.CellChanges ();

		IEnumerable<RowRec> IEditCaptureInt.RowsAdded ()
		{
			return _captureReader.RowsAdded ();
		}

		IEnumerable<RowRec> IEditCaptureInt.RowsDeleted ()
		{
			return _captureReader.RowsDeleted ();
		}

		#endregion

		#region IEditCapture

		public IEditCapture ReverseChanges ()
		{
			IEditCapture editCapture = null;
			if ( _bCapturing )
			{
				throw new ReadOnlyException ( "Capture is still in progress." );
			}
			if ( _captureFailed ) return null;
			try
			{
				// The reader is opened first because the table later calls back into this object's
				// interface members, which read through it.
				_captureReader = new CaptureReader ( _dataPath );
				// The flag is set and a fresh capture begun so the undo is itself recorded; the
				// finally block ends that capture and returns it even if a step throws.
				_tblMonitor.ReversingChanges = true;
				_tblMonitor.BeginCapture ();
				// Columns are restored first, inside BeginEdit/EndEdit, so the column edit is
				// closed even if SetFrom throws.
				if ( _ccSnapShot != null )
				{
					try
					{
						_tblMonitor.Columns.BeginEdit ();
						_tblMonitor.Columns.SetFrom ( _ccSnapShot );
					}
					finally
					{
						_tblMonitor.Columns.EndEdit ();
					}
				}
				if ( _captureReader.HaveCellChanges () )
				{
					_tblMonitor.Cells.CaptureApply ( this );
				}
				if ( _captureReader.HaveRowsAdded () )
				{
					_tblMonitor.Rows.RemoveBlock ( this );
				}
				if ( _captureReader.HaveRowsDeleted () )
				{
					// Reverse buffers every deleted record, then reinserts the last deleted row
					// first. Records (2,A) then (2,B) put B at 2, then A at 2, leaving A at 2 and
					// B at 3 as they were.
					foreach ( var rowRecord in _captureReader.RowsDeleted ().Reverse () )
					{
						_tblMonitor.Rows.Insert ( rowRecord.Index,
						                          _tblMonitor._CreateRow ( rowRecord.RowID ) );
					}
				}
			}
			finally
			{
				editCapture = _tblMonitor.EndCapture ();
				_tblMonitor.ReversingChanges = false;
				if ( _captureReader != null )
				{
					_captureReader.Dispose ();
					_captureReader = null;
				}
			}
			return editCapture;
		}

		#endregion

		void IEditCaptureInt.EndCapture (  )
		{
			if ( _bCapturing )
			{
				_bCapturing = false;
				_tblMonitor.Columns.EditStarted -= this.Columns_EditStarted;
				_tblMonitor.Columns.EditCompleted -= this.Columns_EditCompleted;
				_tblMonitor.Columns.ColumnChange -= this.Columns_ColumnChange;
				_tblMonitor.Rows.RowChange -= this.Row_Changed;
				_tblMonitor.Rows.RowBlockChange -= this.Row_BlockChange;
				_tblMonitor.Cells.CellChanged -= this.Cells_CellChanged;
			}
			// The writer is released even when the handlers were already detached; a second
			// EndCapture finds both the flag cleared and the writer null and does nothing.
			if ( _captureWriter != null )
			{
				_captureWriter.Dispose ();
				_captureFailed = _captureWriter.ErrorCount > 0;
				_captureWriter = null;
			}
		}
		#region Columns monitor

		/// <summary>
		/// Keeping only the first copy means the snapshot holds the columns as they were before any
		/// column edit in this capture.
		/// </summary>
		private void Columns_EditStarted ( object sender, EventArgs e )
		{
			// new edit starting only copy, if we haven't already
			if ( _ccSnapShot == null )
			{
				_ccSnapShot = _tblMonitor.CopyColumns();
			}
		}

		/// <summary>
		/// If the completed edit left the columns equal to the snapshot, the snapshot is dropped
		/// and the next EditStarted takes a new copy.
		/// </summary>
		private void Columns_EditCompleted ( object sender, EventArgs e )
		{
			// edit completed remove our snapshot of we haven't made a change
			if ( _ccSnapShot != null && !_tblMonitor.Columns.IsDifferent ( _ccSnapShot ) )
			{
				_ccSnapShot = null;
			}
		}

		private void Columns_ColumnChange ( IColumnCollection sender, ColumnChangeEventArgs e )
		{
			switch ( e.Change )
			{
				case ColumnChangeType.Added:
					_intColumnChangeCount++;
					break;
				case ColumnChangeType.Removed:
					_intColumnChangeCount++;
					break;
				case ColumnChangeType.Moved:
					_intColumnChangeCount++;
					break;
				case ColumnChangeType.Changed:
					_intColumnChangeCount++;
					break;
				case ColumnChangeType.Reset:
					// A reset counts one change for each column the collection holds when the
					// event fires.
					_intColumnChangeCount += sender.Count;
					break;
			}
		}

		#endregion

		#region Row Changes

		private void Row_Changed ( IRowCollection sender, RowChangeEventArgs e )
		{
			switch ( e.Change )
			{
				case RowChangeType.Added:
					_captureWriter.WriteRowAdded ( e.Index, e.Row.ID );
					_intRowChangeCount++;
					break;
				case RowChangeType.Removing:
					_captureWriter.WriteRowDeleted ( e.Index, e.Row.ID );
					_intRowChangeCount++;
					break;
				case RowChangeType.Clearing:
					// Clearing records every row still in the collection.
					PushRowsDeleted ( sender, sender.Select ( row => row.ID ) );
					break;
			}
		}

		private void Row_BlockChange ( IRowCollection sender, RowBlockChangeEventArgs e )
		{
			// Only removals are recorded from block changes.
			if ( e.Change == RowBlockChangeType.Removing )
			{
				PushRowsDeleted ( sender, e.Rows );
			}
		}

		#endregion
		#region Cell Changes

		private void Cells_CellChanged ( ICellCollection sender, CellChangedEventArgs e )
		{
			switch ( e.Change )
			{
				case CellChangedType.Added:
					_captureWriter.WriteCellAdded ( e.CellID );
					_intCellChangeCount++;
					break;
				case CellChangedType.Changed:
				case CellChangedType.Deleted:
					_captureWriter.WriteCellChanged ( e.CellID, e.OldValue );
					_intCellChangeCount++;
					break;
			}
		}

		#endregion
		/// <summary>
		/// Rows are written highest index first, each with its index at the time of the event. Rows
		/// at 7, 4 and 1 are written as 7, 4, 1; reversal reads them backwards and reinserts at 1,
		/// 4, 7, which rebuilds the original order.
		/// </summary>
		private void PushRowsDeleted ( IRowCollection sender, IEnumerable<ulong> rowsDeleted )
		{
			foreach ( var rowID in rowsDeleted.OrderByDescending ( sender.GetIndexByID ) )
			{
				_captureWriter.WriteRowDeleted ( sender.GetIndexByID ( rowID ), rowID );
				_intRowChangeCount++;
			}
		}
	}
}
