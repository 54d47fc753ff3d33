/*
 * Records edits made to a Table in memory so they can be undone later. The constructor subscribes
 * to the table's column, row and cell events. The handlers keep a column snapshot, a list of cell
 * records with their old values, and lazily created lists of added and deleted rows. EndCapture
 * detaches the handlers and must come before ReverseChanges, which replays the lists backwards
 * under a new table capture and returns that capture. The interface members hand out these lists
 * directly, so no reader is needed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Capture.Interface;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Capture.Model;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Events;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;

namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Capture
{
	internal sealed class EditCaptureMemory : IEditCaptureInt
	{
		private readonly Table _tblMonitor;
		private bool _bCapturing = true;
		private ulong _editID;
		private ColumnCollection _ccSnapShot;
		/// <summary>
		/// Cell records in event order; the list is always created, so CellChanges never returns
		/// null.
		/// </summary>
		private readonly List<CellRec> _listCells = new List<CellRec> ();
		/// <summary>
		/// Created at the first added row; it stays null when no row was added, and RowsAdded then
		/// returns null.
		/// </summary>
		private List<RowRec> _lstRowsAdded;
		/// <summary>
		/// Created at the first row deletion; it stays null until then, and RowsDeleted then
		/// returns null.
		/// </summary>
		private List<RowRec> _lstRowsDeleted;
		private int _intColumnChangeCount = 0;
		private int _intCellChangeCount = 0;

		internal EditCaptureMemory ( Table tableMonitor )
		{
			_tblMonitor = tableMonitor;
			_editID = CaptureFactory.NextEditID();
			_tblMonitor.Columns.EditStarted += this.Columns_EditStarted;
			_tblMonitor.Columns.EditCompleted += this.Columns_EditCompleted;
			_tblMonitor.Columns.ColumnChange += this.Columns_ColumnChange;
			_tblMonitor.Rows.RowChange += this.Row_Changed;
			_tblMonitor.Rows.RowBlockChange += this.Row_BlockChange;
			_tblMonitor.Cells.CellChanged += this.Cells_CellChanged;
		}

		/// <summary>
		/// Row changes come from the two list sizes rather than a counter; for example, 3 added and
		/// 2 deleted rows give 5.
		/// </summary>
		public int ChangeCount => _intColumnChangeCount + RowChangeCount + _intCellChangeCount;

		#region Schema changes

		public int ColumnChangeCount => _intColumnChangeCount;

		public int RowChangeCount => (_lstRowsAdded?.Count ?? 0) + (_lstRowsDeleted?.Count ?? 0);

		public int CellChangeCount => _intCellChangeCount;

		#endregion

		#region IEditCaptureInt

		IEnumerable<CellRec> IEditCaptureInt.CellChanges () => _listCells;

		IEnumerable<RowRec> IEditCaptureInt.RowsAdded ()
		{
			return _lstRowsAdded;
		}

		IEnumerable<RowRec> IEditCaptureInt.RowsDeleted ()
		{
			return _lstRowsDeleted;
		}

		#endregion

		#region IEditCapture

		/// <summary>
		/// There is no failure state here, so the reversal runs whenever capture has ended.
		/// </summary>
		public IEditCapture ReverseChanges ()
		{
			IEditCapture editCapture = null;
			if ( _bCapturing )
			{
				throw new ReadOnlyException ( "Capture is still in progress." );
			}
			try
			{
				// The flag is set and a new capture begun so the undo is itself recorded; the
				// finally block ends that capture and returns it even if a step throws.
				_tblMonitor.ReversingChanges = true;
				_tblMonitor.BeginCapture ();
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
				// Cell values go back after the columns and before the row changes; CaptureApply
				// receives this object and can read the records through IEditCaptureInt.
				if ( _listCells.Count > 0 )
				{
					_tblMonitor.Cells.CaptureApply ( this );
				}
				// The added list is created only on the first added row, so a non-null list always
				// has something to remove.
				if ( _lstRowsAdded != null )
				{
					_tblMonitor.Rows.RemoveBlock ( this );
				}
				// Deleted rows go back at their recorded indexes, last deleted first, recreated with
				// their original IDs.
				if ( _lstRowsDeleted != null )
				{
					// Enumerable.Reverse is called statically because List<T>.Reverse() would
					// reverse the list in place and return nothing; this way the stored order
					// stays intact for later calls.
					foreach ( var rowRecord in Enumerable.Reverse ( _lstRowsDeleted ) )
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
			}
			return editCapture;
		}

		#endregion

		/// <summary>
		/// Only detaches the handlers; a second call finds _bCapturing false and does nothing.
		/// </summary>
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
		}
		#region Columns monitor

		private void Columns_EditStarted ( object sender, EventArgs e )
		{
			// new edit starting only copy, if we haven't already
			if ( _ccSnapShot == null )
			{
				// Only the first copy is kept, so it holds the columns before any column edit in
				// this capture.
				_ccSnapShot = _tblMonitor.CopyColumns();
			}
		}

		private void Columns_EditCompleted ( object sender, EventArgs e )
		{
			// edit completed remove our snapshot of we haven't made a change
			if ( _ccSnapShot != null && !_tblMonitor.Columns.IsDifferent ( _ccSnapShot ) )
			{
				// Dropped when the edit changed nothing, so a later EditStarted takes a new copy.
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
					// Added and removed rows are not counted here; RowChangeCount reads the list
					// sizes.
					this.PushRowAdded ( e.Index, e.Row );
					break;
				case RowChangeType.Removing:
					this.PushRowDeleted ( e.Index, e.Row );
					break;
				case RowChangeType.Clearing:
					// Clearing records every row still in the collection, highest index first.
					this.PushRowsDeleted ( sender, sender.Select ( row => row.ID ) );
					break;
			}
		}

		private void Row_BlockChange ( IRowCollection sender, RowBlockChangeEventArgs e )
		{
			if ( e.Change == RowBlockChangeType.Removing )
			{
				this.PushRowsDeleted ( sender, e.Rows );
			}
		}

		#endregion
		#region Cell Changes

		private void Cells_CellChanged(ICellCollection sender, CellChangedEventArgs e)
		{
			switch (e.Change)
			{
				case CellChangedType.Added:
					// An added cell keeps only its ID, with Value left at its default.
					_listCells.Add(new CellRec
					               	{
					               		CellID = e.CellID
					               	});
					_intCellChangeCount++;
					break;
				case CellChangedType.Changed:
				case CellChangedType.Deleted:
					// Changed and deleted cells keep the value held before the event.
					_listCells.Add(new CellRec
					               	{
					               		CellID = e.CellID,
					               		Value = e.OldValue
					               	});
					_intCellChangeCount++;
					break;
			}
		}

		#endregion
		/// <summary>
		/// Stores the index the row was added at together with its ID.
		/// </summary>
		private void PushRowAdded ( int intIndex, Row rowUpdate )
		{
			if ( _lstRowsAdded == null )
			{
				_lstRowsAdded = new List<RowRec> ();
			}
			_lstRowsAdded.Add ( new RowRec
			                    	{
			                    		Index = intIndex,
			                    		RowID = rowUpdate.ID
			                    	} );
		}

		private void PushRowDeleted ( int intIndex, Row rowDelete )
		{
			if ( _lstRowsDeleted == null )
			{
				_lstRowsDeleted = new List<RowRec> ();
			}
			_lstRowsDeleted.Add ( new RowRec
			                      	{
			                      		Index = intIndex,
			                      		RowID = rowDelete.ID
			                      	} );
		}

		/// <summary>
		/// Creates the deleted list even when no rows are passed, so it can be non-null but empty.
		/// Rows are stored highest index first, each with its index at event time; rows at 7, 4 and
		/// 1 are stored as 7, 4, 1. Reversal walks the list backwards and reinserts at 1, 4, 7.
		/// </summary>
		private void PushRowsDeleted ( IRowCollection sender, IEnumerable<ulong> rowsDeleted )
		{
			if ( _lstRowsDeleted == null )
			{
				_lstRowsDeleted = new List<RowRec> ();
			}
			foreach ( var rowID in rowsDeleted.OrderByDescending ( sender.GetIndexByID ) )
			{
				_lstRowsDeleted.Add ( new RowRec
				                      	{
				                      		Index = sender.GetIndexByID ( rowID ),
				                      		RowID = rowID
				                      	} );
			}
		}
	}
}
