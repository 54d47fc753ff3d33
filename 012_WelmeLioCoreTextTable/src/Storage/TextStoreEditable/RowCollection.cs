using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Collections.IDCollection;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Events;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Capture.Interface;

namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable
{
	/// <summary>
	/// A collection of MetaRow objects.
	/// </summary>
	[Serializable]
	public class RowCollection : IRowCollection, ITextRowCollection
	{
		#region Data Elements
		///<summary>Parent Table.</summary>
		[NonSerialized] private ICellStore _csOwner;

		/// <summary>Simple Collection</summary>
		private readonly List<Row> _lstRows = new List<Row>();

		/// <summary>Fast indexing.</summary>
		private readonly IDIndex64<Row> _riIndex;

		/// <summary>Tracks changes in class, using a count.</summary>
		[NonSerialized] private int _intChangeCount;

		/// <summary>
		/// Backing delegate for the RowChange event; raised twice per single-row edit, once before
		/// and once after the change.
		/// </summary>
		private event RowChangeEventHandler _evtRowChange;
		private event RowBlockChangeEventHandler _evtRowBlockChange;
		#endregion Data Elements
		#region Constructor

		/// <summary>
		/// Initialize a RowCollection.
		/// </summary>
		/// <param name="csOwner">The cell store.</param>
		internal RowCollection(ICellStore csOwner)
		{
			_csOwner = csOwner;
			_riIndex = new IDIndex64<Row>(_lstRows);
		}

		/// <summary>
		/// Initialize a RowCollection as a copy of another collection.
		/// </summary>
		/// <param name="csOwner">The cell store.</param>
		/// <param name="rcCopy">The other Row collection.</param>
		internal RowCollection(ICellStore csOwner, RowCollection rcCopy)
		{
			// The copy gets the owner passed in, not the source collection's owner, so the copied
			// rows attach to the new table.
			_csOwner = csOwner;
			_riIndex = new IDIndex64<Row>(_lstRows);
			for (int intIndex = 0; intIndex < rcCopy._lstRows.Count; intIndex++)
			{
				// Each row is rebuilt with the new owner rather than shared, so the two
				// collections never hold the same Row instance.
				var rowNew = new Row(_csOwner, rcCopy._lstRows[intIndex]);
				_lstRows.Add(rowNew);
				// The list and the index are filled in step, so the position given to the index is
				// always the row's position in the list.
				_riIndex.Add(rowNew, intIndex);
			}
		}

		/// <summary>
		/// Initialize a copy from a reader.
		/// </summary>
		/// <param name="csOwner">The object that owns this instance.</param>
		/// <param name="binaryReader">The reader object.</param>
		/// <param name="idMap">The ID mapping object.</param>
		internal RowCollection(ICellStore csOwner, BinaryReader binaryReader, IIDMap idMap)
		{
			_csOwner = csOwner;
			_riIndex = new IDIndex64<Row>(_lstRows);
			// The row count comes first in the stream, matching WriteBinary; a count of zero gives
			// an empty collection.
			var intCount = binaryReader.ReadInt32();
			for (var intIndex = 0; intIndex < intCount; intIndex++)
			{
				// Row IDs read from the stream pass through idMap, so rows loaded here can take
				// IDs different from the ones that were saved.
				var rowNew = new Row(_csOwner, binaryReader, idMap);
				_lstRows.Add(rowNew);
				_riIndex.Add(rowNew, intIndex);
			}
		}

		/// <summary>
		/// Write the contents to a BinaryWriter.
		/// </summary>
		/// <param name="binaryWriter">The BinaryWriter.</param>
		public void WriteBinary(BinaryWriter binaryWriter)
		{
			// Layout is the row count followed by each row in list order; the reader constructor
			// expects exactly this order.
			binaryWriter.Write(_lstRows.Count);
			foreach (var row in _lstRows)
			    row.WriteBinary(binaryWriter);
		}
		#endregion Constructor
		#region Properties

		/// <summary>
		/// Total number of meta rows.
		/// </summary>
		public int Count => _lstRows.Count;

		/// <summary>
		/// The Parent Table.
		/// </summary>
		internal ICellStore Table => _csOwner;

		/// <summary>
		/// Retrieve a MetaRow by numeric index.
		/// </summary>
		public Row this[int index] => _lstRows[index];

		/// <summary>
		/// A count of the number of changes to this collection.
		/// </summary>
		internal int ChangeCount
		{
			get => _intChangeCount;
			set => _intChangeCount = value;
		}
		#endregion Properties
		#region Interfaces
		/// <summary>
		/// Retrieve a MetaRow by numeric index.
		/// </summary>
		ITextRow ITextRowCollection.this[int index] => _lstRows[index];

		/// <summary>
		/// Return the enumeration from the simple list.
		/// </summary>
		/// <returns></returns>
		public IEnumerator GetEnumerator() => _lstRows.GetEnumerator();

		/// <summary>
		/// Allow standard iteration over this object.
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator() => _lstRows.GetEnumerator();

		/// <summary>
		/// Return the enumeration from the simple list.
		/// </summary>
		/// <returns></returns>
		IEnumerator<Row> IEnumerable<Row>.GetEnumerator() => _lstRows.GetEnumerator();

		/// <summary>
		/// Return the enumeration from the simple list.
		/// </summary>
		/// <returns></returns>
		IEnumerator<ITextRow> IEnumerable<ITextRow>.GetEnumerator() => _lstRows.GetEnumerator();
		#endregion Interfaces
		#region Methods
		/// <summary>
		/// Add a MetaRow to the Collection. Does not change it, so it maintains current ID.
		/// </summary>
		/// <param name="value">The value to add.</param>
		/// <returns>Index of added item.</returns>
		public int Add(Row value)
		{
			var intIndex = _lstRows.Count;
			// The owner is set before the Adding event, so handlers already see the row attached
			// to this table.
			value._Owner = _csOwner;
			// Adding is raised before the list changes and Added after, each with the same index;
			// each one raises the change count by one.
			OnRowChange(RowChangeType.Adding, value, intIndex);
			_lstRows.Add(value);
			_riIndex.Add(value, intIndex);
			OnRowChange(RowChangeType.Added, value, intIndex);
			return intIndex;
		}

		/// <summary>
		/// Insert a MetaRow into the Collection.
		/// </summary>
		/// <param name="index">Where to insert at.</param>
		/// <param name="value">The value to add.</param>
		public void Insert(int index, Row value)
		{
			// Out-of-range positions are clamped rather than rejected: -5 becomes 0 and any index
			// past Count becomes Count, which appends.
			index = _CleanIndex(index);
			value._Owner = _csOwner;
			OnRowChange(RowChangeType.Adding, value, index);
			_lstRows.Insert(index, value);
			// The index is told the insert position so it can account for the rows that now sit
			// one place later.
			_riIndex.Add(value, index);
			OnRowChange(RowChangeType.Added, value, index);
		}

		/// <summary>
		/// Remove a MetaRow from the Collection.
		/// </summary>
		public void Remove(Row rowRemove, bool bRemoveCells)
		{
			// The position comes from the ID index, not a list scan; -1 means the row is not here
			// and an exception is thrown.
			var intIndex = _riIndex.GetIndex(rowRemove);
			if (intIndex != -1)
			{
				OnRowChange(RowChangeType.Removing, rowRemove, intIndex);
				rowRemove._Owner = null;
				// Cells are removed while the row is still in the list and the index, so the cell
				// store sees it in place.
				if (bRemoveCells) _csOwner.Cells.Remove(_csOwner.Columns, rowRemove);
				// The index entry goes before the list entry, so the index is updated against the
				// position the row still holds.
				_riIndex.Remove(rowRemove);
				_lstRows.RemoveAt(intIndex);
				OnRowChange(RowChangeType.Removed, rowRemove, intIndex);
			}
			else throw new IndexOutOfRangeException("Remove row: '" + rowRemove.ID + "' not found.");
		}

		/// <summary>
		/// Remove Rows from a Collection.
		/// </summary>
		/// <param name="arowRemove">Sequence of rows to remove.</param>
		/// <param name="bRemoveCells">True to remove cells.</param>
		internal void RemoveBlock(IEnumerable<Row> arowRemove, bool bRemoveCells)
		{
			// IDs are collected once so that both block events and the index removal work from the
			// same list.
			var aidRowIDs = arowRemove.Select(rr => rr.ID).ToList();
			OnRowBlockChange(RowBlockChangeType.Removing, aidRowIDs);
			// The index returns the list positions to remove; the loop below deletes them in the
			// order given, so each position must still be valid after the earlier deletes.
			var alstIndex = _riIndex.RemoveBlock(aidRowIDs);
			for (var intIndex = 0; intIndex < alstIndex.Count; intIndex++)
			{
				var intRowIndex = alstIndex[intIndex];
				var rowRemove = _lstRows[intRowIndex];
				rowRemove._Owner = null;
				if (bRemoveCells) _csOwner.Cells.Remove(_csOwner.Columns, rowRemove);
				_lstRows.RemoveAt(intRowIndex);
			}

			OnRowBlockChange(RowBlockChangeType.Removed, aidRowIDs);
		}

		/// <summary>
		/// Remove Rows from a Collection.
		/// </summary>
		/// <param name="ccSource">The edit capture.</param>
		internal void RemoveBlock(IEditCaptureInt ccSource)
		{
			// Only the rows the capture records as added are removed, which reverses those
			// additions; their cells are left alone.
			var aidRowIDs = ccSource.RowsAdded().Select(rr => rr.RowID).ToList();
			OnRowBlockChange(RowBlockChangeType.Removing, aidRowIDs);
			var alstIndex = _riIndex.RemoveBlock(aidRowIDs);
			for (var intIndex = 0; intIndex < alstIndex.Count; intIndex++)
			{
				var intRowIndex = alstIndex[intIndex];
				_lstRows[intRowIndex]._Owner = null;
				_lstRows.RemoveAt(intRowIndex);
			}

			OnRowBlockChange(RowBlockChangeType.Removed, aidRowIDs);
		}

		/// <summary>
		/// Remove a MetaRow from the Collection.
		/// </summary>
		public void RemoveAt(int index, bool bRemoveCells)
		{
			// An invalid index throws from the list before any event is raised or anything
			// changes.
			var rowRemove = _lstRows[index];
			OnRowChange(RowChangeType.Removing, rowRemove, index);
			rowRemove._Owner = null;
			_riIndex.Remove(rowRemove);
			if (bRemoveCells) _csOwner.Cells.Remove(_csOwner.Columns, rowRemove);
			_lstRows.RemoveAt(index);
			OnRowChange(RowChangeType.Removed, rowRemove, index);
		}

		/// <summary>
		/// Clear rows from collection.
		/// </summary>
		public void Clear()
		{
			OnRowChange(RowChangeType.Clearing, null, -1);
			// Rows are detached before the cells are cleared, so no row left outside still points
			// at this table.
			for (var intIndex = 0; intIndex < _lstRows.Count; intIndex++) _lstRows[intIndex]._Owner = null;
			// Clearing rows also clears every cell in the owning table, whatever column it is in.
			_csOwner.Cells.Clear();
			_lstRows.Clear();
			// The index is rebuilt from the now empty list instead of being cleared entry by
			// entry.
			_riIndex.Rebuild();
			OnRowChange(RowChangeType.Cleared, null, -1);
		}

		/// <summary>
		/// Determine if this object is contained.
		/// </summary>
		/// <param name="row">The row to check for.</param>
		/// <returns>True if contains.</returns>
		public bool Contains(Row row)
		{
			return _riIndex.Contains(row);
		}

		/// <summary>
		/// Return if index is valid.
		/// </summary>
		/// <param name="intIndex">Index to check.</param>
		/// <returns>True if valid.</returns>
		public bool IsValidIndex(int intIndex)
		{
			return (intIndex >= 0) && (intIndex < _lstRows.Count);
		}

		/// <summary>
		/// Get the index for an item in the collection.
		/// </summary>
		/// <param name="value">The value to retrieve index for.</param>
		/// <returns>Index.</returns>
		public int GetIndex(Row value)
		{
			return _riIndex.GetIndex(value);
		}

		/// <summary>
		/// Get the index for an item in the collection. Faster than an IndexOf lookup.
		/// </summary>
		/// <param name="id">The ID to retrieve index for.</param>
		/// <returns>Index of row with ID.</returns>
		public int GetIndexByID(ulong id)
		{
			return _riIndex.GetIndexByID(id);
		}

		/// <summary>
		/// Retrieve the row by ID.
		/// </summary>
		public Row FindID(ulong rowID)
		{
			return _riIndex[rowID];
		}

		/// <summary>
		/// Retrieve the row by ID.
		/// </summary>
		ITextRow ITextRowCollection.FindID(ulong rowID)
		{
			return _riIndex[rowID];
		}

		/// <summary>
		/// Raise an event for this operation.
		/// </summary>
		protected internal virtual void OnRowChange(RowChangeType lctChange, Row rowChange, int nIndex)
		{
			// Every raised event counts as a change, even with no handlers attached; Table uses
			// this count for its dirty state.
			_intChangeCount++;
			_evtRowChange?.Invoke(this, new RowChangeEventArgs(lctChange, rowChange, nIndex));
		}

		/// <summary>
		/// The event handler for when an item changes.
		/// </summary>
		public event RowChangeEventHandler RowChange
		{
			add => _evtRowChange += value;
			remove => _evtRowChange -= value;
		}

		/// <summary>
		/// Raise an event for this operation.
		/// </summary>
		protected internal virtual void OnRowBlockChange(RowBlockChangeType lctChange, IEnumerable<ulong> arowChange)
		{
			_intChangeCount++;
			_evtRowBlockChange?.Invoke(this, new RowBlockChangeEventArgs(lctChange, arowChange));
		}

		/// <summary>
		/// The event handler for when an item changes.
		/// </summary>
		public event RowBlockChangeEventHandler RowBlockChange
		{
			add => _evtRowBlockChange += value;
			remove => _evtRowBlockChange -= value;
		}
		#endregion Methods
		#region Utility
		/// <summary>
		/// Order objects in this collection to match the order in another collection.
		/// </summary>
		internal void AlignOrder(IIdenifiableCollection<ulong, Row> idrcSource)
		{
			var idrcComparer = new IDIndexComparer64<Row>(idrcSource);
			// Sorting only reorders the list, so the index is rebuilt afterwards to match the new
			// positions.
			_lstRows.Sort(idrcComparer);
			_riIndex.Rebuild();
		}

		/// <summary>
		/// Add all rows from a source.
		/// </summary>
		/// <param name="rcCopy">The source collection.</param>
		internal void CopyFrom(IRowCollection rcCopy)
		{
			// Add bulk rows.
			for (var intIndex = 0; intIndex < rcCopy.Count; intIndex++)
			{
				// Add row copy.
				var rowCopy = rcCopy[intIndex];
				// Both the row and its cells are copied, so the source table is left unchanged.
				var rowNew = new Row(_csOwner, rowCopy);
				_lstRows.Add(rowNew);
				// The index is given the source position, which matches the list position only
				// when this collection was empty before the copy.
				_riIndex.Add(rowNew, intIndex);

				// Add cell copy.
				_csOwner.Cells.DuplicateRow(_csOwner.Columns, rowCopy, rowNew);
			}

			// One Reset event is raised for the whole copy instead of an event for each row.
			OnRowChange(RowChangeType.Reset, null, -1);
		}

		/// <summary>
		/// Move all rows from a source.
		/// </summary>
		internal void MoveFrom(RowCollection rcSource)
		{
			for (var intIndex = 0; intIndex < rcSource._lstRows.Count; intIndex++)
			{
				var rowRef = rcSource[intIndex];
				// Rows are moved, not copied: the same Row object is re-owned by this table.
				rowRef._Owner = null;
				var intRowIndex = _lstRows.Count;
				_lstRows.Add(rowRef);
				rowRef._Owner = _csOwner;
				_riIndex.Add(rowRef, intRowIndex);
			}

			// source now empty.
			rcSource._lstRows.Clear();
			rcSource._riIndex.Rebuild();
			OnRowChange(RowChangeType.Reset, null, -1);
		}

		/// <summary>
		/// Update the cell source.
		/// </summary>
		/// <param name="csOwner">The source to update to.</param>
		internal void UpdateOwner(ICellStore csOwner)
		{
			_csOwner = csOwner;
			for (var intIndex = 0; intIndex < _lstRows.Count; intIndex++) _lstRows[intIndex]._Owner = csOwner;
			// The index keeps its current entries and is only pointed at the list again after the
			// owner changes.
			_riIndex.UpdateSource(_lstRows, false);
		}

		/// <summary>
		/// Ensure valid index to insert.
		/// </summary>
		/// <param name="intIndex">Index to check.</param>
		/// <returns>Cleaned value.</returns>
		private int _CleanIndex(int intIndex) =>
			Math.Max(0, Math.Min(Count, intIndex));
		#endregion Utility
	}
}
