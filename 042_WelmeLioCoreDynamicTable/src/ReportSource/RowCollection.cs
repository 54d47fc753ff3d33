using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Collections.IDCollection;
using WelmeLio.Core.DynamicTable.Interfaces;
using WelmeLio.Core.DynamicTable.Events;

namespace WelmeLio.Core.DynamicTable.ReportSource
{
	/// <summary>
	/// Specialized collection of rows
	/// observable rows
	/// </summary>
	[Serializable]
	public class RowCollection: IRowCollection
	{
		[NonSerialized]
		private ICellStore _csOwner;
		private readonly IDIndex64<Row> _riIndex;
		private readonly List<Row> _lstRows = new List<Row>();
		[field:NonSerialized]
		private event RowChangeEventHandler _evtRowChange;
		[field: NonSerialized]
		private event RowBlockChangeEventHandler _evtRowBlockChange;
		/// <summary>
		/// To propagate data changes to the observers,
		///  this counter can be used 
		///  to determine if anything has been updated.
		/// </summary>
		[NonSerialized]
		private int _intChangeCount;

		internal RowCollection( ICellStore csOwner )// owning ITableSource
		{
			_csOwner = csOwner;
			// The index is built over the same list object that holds the rows, so every change to
			// _lstRows must be mirrored in _riIndex or a Rebuild must follow.
			_riIndex = new IDIndex64<Row>( _lstRows );
		}
		internal RowCollection( ICellStore csOwner, RowCollection rcCopy )
		{
			_csOwner = csOwner;
			_riIndex = new IDIndex64<Row>( _lstRows );
			for( int i = 0 ; i < rcCopy._lstRows.Count ; i++ )
			{
				// Each row is copied and bound to the new owner rather than shared, so both
				// collections can change their rows independently of each other.
				Row rNew = new Row( _csOwner, rcCopy._lstRows[i] );

				_lstRows.Add( rNew );
				_riIndex.Add( rNew, i );
			}
		}
		internal RowCollection( ICellStore csOwner, BinaryReader binaryReader, IIDMap idMap )
		{
			_csOwner = csOwner;
			_riIndex = new IDIndex64<Row>( _lstRows );

			// The stream holds the row count first, followed by that many rows, which is the same
			// layout that WriteBinary produces.
			int nRows = binaryReader.ReadInt32();
			for( int i = 0 ; i < nRows ; i++ )
			{
				Row rNew = new Row( _csOwner, binaryReader, idMap );

				_lstRows.Add( rNew );
				_riIndex.Add( rNew, i );
			}
		}

		/// <summary>
		/// Write the Row Collection contents to a Binary Writer.
		/// </summary>
		/// <param name="binaryWriter"></param>
		public void WriteBinary( BinaryWriter binaryWriter )
		{
			binaryWriter.Write( _lstRows.Count );
			foreach( Row r in _lstRows )
				r.WriteBinary( binaryWriter );
		}

		/// <summary>
		/// the number of rows
		/// </summary>
		public int Count
		{
			get
			{
				return _lstRows.Count;
			}
		}

		/// <summary>
		/// The owning ICellSource
		/// </summary>
		internal ICellStore Table
		{
			get { return _csOwner; }
		}

		/// <summary>
		/// Get a row by index
		/// </summary>
		public Row this[int index]
		{
			get { return _lstRows[index]; }
		}

		/// <summary>
		/// use this property to force changes
		/// </summary>
		internal int ChangeCount
		{
			get { return _intChangeCount; }
			set { _intChangeCount = value; }
		}

		/// <summary>
		/// Add a row
		/// </summary>
		/// <param name="value"></param>
		public int Add( Row value )
		{
			int intIndex = _lstRows.Count;

			// The owner is set before the Adding event fires, so handlers already see the row
			// bound to this table.
			value._Owner = _csOwner;

			OnRowChange( RowChangeType.Adding, value, intIndex );
			_lstRows.Add( value );
			_riIndex.Add( value, intIndex );
			OnRowChange( RowChangeType.Added, value, intIndex );

			return intIndex;
		}

		/// <summary>
		/// Insert a row at an index
		/// </summary>
		/// <param name="index"></param>
		/// <param name="value"></param>
		public void Insert( int index, Row value )
		{
			// Out-of-range indexes are clamped instead of rejected: -3 becomes 0, and 99 on a
			// ten-row collection becomes 10, which appends the row.
			index = _CleanIndex( index );
			value._Owner = _csOwner;

			OnRowChange( RowChangeType.Adding, value, index );
			_lstRows.Insert( index, value );
			_riIndex.Add( value, index );
			OnRowChange( RowChangeType.Added, value, index );
		}

		/// <summary>
		/// Remove a row from the collection corresponding to the
		/// Collection via T.Remove( T )
		/// </summary>
		/// <param name="rowRemove">The Row to remove</param>
		/// <param name="bRemoveCells">If true the cells 
		/// for the row should be removed from the collection</param>
		public void Remove( Row rowRemove, bool bRemoveCells )
		{
			// The lookup happens before any change, because the index is needed both for the
			// Removing event and for RemoveAt.
			int nIndex = _riIndex.GetIndex( rowRemove );

			if( nIndex != -1 )
			{
				// event must be before we remove information.

				OnRowChange( RowChangeType.Removing, rowRemove, nIndex );

				// The row is detached and its cells are removed while the Removing event has
				// already fired but the row is still in the list.
				rowRemove._Owner = null;
				if( bRemoveCells )
					_csOwner.Cells.Remove( _csOwner.Columns, rowRemove );
				_riIndex.Remove( rowRemove );
				_lstRows.RemoveAt( nIndex );

				OnRowChange( RowChangeType.Removed, rowRemove, nIndex );
			}
			else
				throw new IndexOutOfRangeException( "Remove row: '" + rowRemove.ID.ToString() + "' not found." );
		}

		/// <summary>
		/// Remove a block of rows
		/// </summary>
		/// <param name="arowRemove"></param>
		/// <param name="bRemoveCells"></param>
		internal void RemoveBlock( IEnumerable<Row> arowRemove, bool bRemoveCells )
		{
			OnRowBlockChange( RowBlockChangeType.Removing, arowRemove );

			// The hit positions come from the index, and each one is used directly with RemoveAt,
			// so the order of that list decides which rows are actually removed.
			List<int> aintHitRows = _riIndex.RemoveBlock( arowRemove.Select( r => r.ID ) );
			for( int i = 0 ; i < aintHitRows.Count ; i++ )
			{
				int intRow = aintHitRows[i];
				Row r = _lstRows[intRow];
				r._Owner = null;
				if( bRemoveCells )
					_csOwner.Cells.Remove( _csOwner.Columns, r );
				_lstRows.RemoveAt( intRow );
			}

            // The Removed event reports the rows that were asked for, not the positions that were
            // hit.
            OnRowBlockChange( RowBlockChangeType.Removed, arowRemove );
		}

		/// <summary>
		/// Remove the row identified by index
		/// </summary>
		/// <param name="index">Index of the row to 
		/// remove.</param>
        /// <param name="bRemoveCells">remove the cell values</param>
		/// <exception cref="ArgumentOutOfRangeException">Index out of range</exception>
		public void RemoveAt( int index, bool bRemoveCells )
		{
			Row rowRemove = _lstRows[index];

			OnRowChange( RowChangeType.Removing, rowRemove, index );

			rowRemove._Owner = null;
			// In this method the index entry is dropped before the cells are removed, which is the
			// reverse of the order used in Remove.
			_riIndex.Remove( rowRemove );
			if( bRemoveCells )
				_csOwner.Cells.Remove( _csOwner.Columns, rowRemove );
			_lstRows.RemoveAt( index );

			OnRowChange( RowChangeType.Removed, rowRemove, index );
		}

		/// <summary>
		/// Clear all the rows
		/// </summary>
		public void Clear()
		{
			// Clearing reports no row and uses index -1, so handlers must treat the change as a
			// whole-collection reset.
			OnRowChange( RowChangeType.Clearing, null, -1 );
			for( int i = 0 ; i < _lstRows.Count ; i++ )
			{
                _lstRows[i]._Owner = null;
			}
			// All cells in the owner are cleared together with the rows, including any cells that
			// are not tied to these rows.
			_csOwner.Cells.Clear();
			_lstRows.Clear();
			// The list is emptied first so that Rebuild produces an empty index.
			_riIndex.Rebuild();			
			OnRowChange( RowChangeType.Cleared, null, -1 );
		}

		/// <summary>
		/// Returns bool true if the row exists in the collection
		/// </summary>
		public bool Contains( Row row )
		{
			return _riIndex.Contains( row );
		}

		public bool IsValidIndex( int intIndex )
		{
			return intIndex >= 0 && intIndex < _lstRows.Count;
		}

		/// <summary>
		/// Get the index of a Row
		/// </summary>
		/// <param name="value">the row to look for</param>
		/// <returns>Returns zero based row index. Returns -1 if
		/// stored row contradicts provided row.</returns>
		public int GetIndex( Row value )
		{
			return _riIndex.GetIndex( value );
		}

		public int GetIndexByID( ulong id )
		{
			return _riIndex.GetIndexByID( id );
		}

		/// <summary>
		/// Use lookup to find a row
		/// </summary>
		/// <param name="rowID"></param>
		/// <returns>The Row</returns>
		public Row GetFromID( ulong rowID )
		{
			return _riIndex[rowID];
		}

		#region -- IEnumerable Members -------------------------
		/// <summary>
		/// Implements the GetEnumerator method in IEnumerable. 
		/// </summary>
		/// <returns>enumerator</returns>
		/// <seealso cref="System.Collections.IEnumerable">IEnumerable</seealso>
		public System.Collections.IEnumerator GetEnumerator()
		{
			return _lstRows.GetEnumerator();
		}
		#endregion

		#region -- IEnumerable<Row> Members -------------------------
		/// <summary>
		/// Implements the GetEnumerator method in IEnumerable. 
		/// </summary>
		/// <returns>enumerator</returns>
		/// <seealso cref="System.Collections.IEnumerable">IEnumerable</seealso>
		IEnumerator<Row> IEnumerable<Row>.GetEnumerator()
		{
			return _lstRows.GetEnumerator();
		}
		#endregion

		#region -- Events --
		protected internal virtual void OnRowChange( RowChangeType lctChange, 
			Row rowChange, int nIndex )
		{
			// Every event counts as a change even when there are no subscribers, and the table's
			// dirty state reads this counter.
			_intChangeCount++;
			if( _evtRowChange != null )
				_evtRowChange(this,
					new RowChangeEventArgs(lctChange,
					rowChange, nIndex ));
		}
		public event RowChangeEventHandler RowChange
		{
			add { _evtRowChange += value; }
			remove { _evtRowChange -= value; }
		}
		protected internal virtual void OnRowBlockChange( RowBlockChangeType lctChange,
			IEnumerable<Row> arowChange )
		{
            _intChangeCount++;
			if( _evtRowBlockChange != null )
				_evtRowBlockChange(this,  
					new RowBlockChangeEventArgs(lctChange, arowChange ) );
		}
		public event RowBlockChangeEventHandler RowBlockChange
		{
			add { _evtRowBlockChange += value; }
			remove { _evtRowBlockChange -= value; }
		}
		#endregion

		#region -- Internal Methods --
		/// <summary>
		/// align the current order to a source
		/// </summary>
		/// <param name="idrcSource"></param>
		internal void AlignOrder( IIdenifiableCollection<ulong, Row> idrcSource )
		{
			IDIndexComparer64<Row> idrcComparer = new IDIndexComparer64<Row>( idrcSource );
			// Sorting bypasses the index, so the index must be rebuilt afterwards or the
			// index-to-row mapping becomes stale.
			_lstRows.Sort( idrcComparer );

			// rebuild the index
			_riIndex.Rebuild();
		}

		/// <summary>
		/// move data from source to this collection
		/// By moving the data the source collection
		/// is empty after the call
		/// </summary>
		/// <param name="rcSource"></param>
		internal void MoveFrom( RowCollection rcSource )
		{
			for( int i = 0 ; i < rcSource._lstRows.Count ; i++ )
			{
				Row rSource = rcSource[i];
				// The owner is cleared and then set again to this table, so the row never points
				// to the source table afterwards.
				rSource._Owner = null;
				int intIndex = _lstRows.Count;
				_lstRows.Add( rSource );
				rSource._Owner = _csOwner;
				_riIndex.Add( rSource, intIndex );
			}

			// clear the source collection
			rcSource._lstRows.Clear();
			rcSource._riIndex.Rebuild();

			// Only one Reset event is raised for the whole move, not one event per row.
			OnRowChange( RowChangeType.Reset, null, -1 );
		}

		/// <summary>
		/// Rebinds the collection owner - this may have changed
		/// </summary>
		/// <param name="csOwner"></param>
		internal void UpdateOwner( ICellStore csOwner )
		{
			_csOwner = csOwner;
			for( int i = 0 ; i < _lstRows.Count ; i++ )
				_lstRows[i]._Owner = csOwner;
			// The index is pointed at the same list again after the owner changes.
			_riIndex.UpdateSource( _lstRows, false );
		}
		#endregion

		#region -- internal helpers --
		private int _CleanIndex( int intIndex )
		{
			intIndex = Math.Max( 0, intIndex );
			intIndex = Math.Min( _lstRows.Count, intIndex );
			return intIndex;
		}
		#endregion
	}
}
