/*
 * Holds a store's rows in display order in a list, with an IDIndex64 over that list that maps each
 * row and row ID to its position. Add, Insert, Remove, RemoveAt, Clear and MoveFrom update the
 * list and the index together and set or clear each row's _Owner. Removing rows also deletes their
 * cells from the owning store's cell collection, which this class does not hold. Copy and load
 * constructors create rows through the store's factory and report every row ID to the store's ID
 * factory.
 */
using WelmeLio.Core.Collections.IDCollection;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.TextTable.Storage.DataStore.Interface;
using WelmeLio.Core.TextTable.Storage.DataStore.Interface.Internal;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace WelmeLio.Core.TextTable.Storage.DataStore.Storage
{
	/// <summary>
	/// Generic data row collections.
	/// </summary>
	public class DataRowCollection<TColumn, TRow> : IDataRowCollection
		where TColumn : Shared.Storage.DataColumn
		where TRow : DataRow<TColumn>
	{
		#region Variables

		private readonly IDataStoreInt _dataStore;
		/// <summary>
		/// Built over _lstRows, so every change to the list has to be matched by Add, Remove or
		/// Rebuild here, or ID lookups return stale positions.
		/// </summary>
		private readonly IDIndex64<TRow> _riIndex;
		private readonly List<TRow> _lstRows = new List<TRow>();

		#endregion Variables

		#region Constructor

		internal DataRowCollection(IDataStore csOwner)
		{
			_dataStore = csOwner as IDataStoreInt;
			_riIndex = new IDIndex64<TRow>(_lstRows);
		}

		internal DataRowCollection(IDataStoreInt csOwner, DataRowCollection<TColumn, TRow> rcCopy)
		{
			_dataStore = csOwner;
			_riIndex = new IDIndex64<TRow>(_lstRows);

			for (int intIndex = 0; intIndex < rcCopy._lstRows.Count; intIndex++)
			{
				// The store's factory makes the copy, so it has the row type of this store, keeps
				// the source row's ID and is owned by this store.
				var rowTemp = (TRow)_dataStore.FactoryData.CreateRow(_dataStore as IDataStore, rcCopy._lstRows[intIndex]);
				_lstRows.Add(rowTemp);
				_riIndex.Add(rowTemp, intIndex);
				// Reports each copied ID to the ID factory, which then takes it into account when
				// later rows get IDs from NextRowID.
				_dataStore.IDFactory.SyncRowID(rowTemp.ID);
			}
		}

		internal DataRowCollection(IDataStoreInt csOwner, BinaryReader binaryReader)
		{
			_dataStore = csOwner;
			_riIndex = new IDIndex64<TRow>(_lstRows);
			int intCount = binaryReader.ReadInt32();

			for (int intIndex = 0; intIndex < intCount; intIndex++)
			{
				var rowTemp = _dataStore.FactoryData.CreateRow(_dataStore as IDataStore, binaryReader) as TRow;

				_lstRows.Add(rowTemp);
				_riIndex.Add(rowTemp, intIndex);
				_dataStore.IDFactory.SyncRowID(rowTemp.ID);
			}
		}

		public void WriteBinary(BinaryWriter binaryWriter)
		{
			// Count prefix matching the intCount read by the loading constructor; each row then
			// writes its own data.
			binaryWriter.Write(_lstRows.Count);

			foreach (TRow rowTemp in _lstRows)
			{
				rowTemp.WriteBinary(binaryWriter);
			}
		}

		#endregion Constructor

		#region Properties

		/// <summary>
		/// Gets the number of items.
		/// </summary>
		public int Count
		{ get { return _lstRows.Count; } }
			
		/// <summary>
		/// Gets the item at the index.
		/// </summary>
		/// <param name="index">Index</param>
		public TRow this[int index]
		{ get { return _lstRows[index]; } }

		IDataRow IDataRowCollection.this[int index]
		{ get { return _lstRows[index]; } }

		#endregion Properties

		#region Methods

		#region IEnumerable Implementations

		IEnumerator<IDataRow> IEnumerable<IDataRow>.GetEnumerator()
		{
			return _lstRows.GetEnumerator();
		}

		internal IEnumerator<TRow> GetEnumerator()
		{
			return _lstRows.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _lstRows.GetEnumerator();
		}

		#endregion IEnumerable Implementations

		/// <summary>
		/// Adds a new row.
		/// </summary>
		public int Add(TRow value)
		{
			int intIndex = _lstRows.Count;

			// Owner is set before the list changes; the _Owner setter throws when the row already
			// belongs to another store, which leaves this collection untouched.
			value._Owner = _dataStore;
			_lstRows.Add(value);
			_riIndex.Add(value, intIndex);

			return intIndex;
		}

		/// <summary>
		/// Inserts a new row at the specified index.
		/// </summary>
		public int Insert(int index, TRow value)
		{
			// Clamps rather than throws, e.g. -5 becomes 0 and 9 with 3 rows becomes 3, an append.
			index = _CleanIndex(index);

			value._Owner = _dataStore;
			_lstRows.Insert(index, value);
			_riIndex.Add(value, index);

			return index;
		}

		/// <summary>
		/// Removes an existing row.
		/// </summary>
		public void Remove(TRow rowRemove)
		{
			int intIndex = _riIndex.GetIndex(rowRemove);

			if (intIndex != -1)
			{
				rowRemove._Owner = null;
				// Deletes the row's cell in every column of the store before the row leaves the
				// index and list.
				_dataStore.Cells.Remove(_dataStore.Columns, rowRemove);
				_riIndex.Remove(rowRemove);
				_lstRows.RemoveAt(intIndex);
			}
			else
			{
				throw new IndexOutOfRangeException("Remove row: '" + rowRemove.ID.ToString() + "' not found.");
			}
		}

		public void RemoveAt(int index)
		{
			// An index out of range throws from the List indexer here, before any state changes.
			var rowRemove = _lstRows[index];
			
			rowRemove._Owner = null;
			_riIndex.Remove(rowRemove);
			_dataStore.Cells.Remove(_dataStore.Columns, rowRemove);
			_lstRows.RemoveAt(index);
		}

		/// <summary>
		/// Removes all rows.
		/// </summary>
		public void Clear()
		{
			for (int intIndex = 0; intIndex < _lstRows.Count; intIndex ++)
			{
				_lstRows[intIndex]._Owner = null;
			}

			// Clears every cell in the store at once instead of removing them row by row.
			_dataStore.Cells.Clear();
			_lstRows.Clear();
			// The list is empty now, so the index is rebuilt to match it.
			_riIndex.Rebuild();
		}

		public bool Contains(TRow row)
		{
			return _riIndex.Contains(row);
		}

		public bool IsValidIndex(int intIndex)
		{
			return intIndex < _lstRows.Count && intIndex >= 0;
		}

		public int GetIndex(TRow value)
		{
			return _riIndex.GetIndex(value);
		}

		public bool IsIndexInRange(int intIndex)
		{
			return (intIndex >= 0) && (intIndex < _lstRows.Count);
		}

		public bool ContainsID(ulong rowID)
		{
			return _riIndex.ContainsID(rowID);
		}

		public int FindIDIndex(ulong rowID)
		{
			return _riIndex.GetIndexByID(rowID);
		}

		public TRow FindID(ulong rowID)
		{
			return _riIndex[rowID];
		}

		internal void AlignOrder(IIdenifiableCollection<ulong, TRow> idrcSource)
		{
			var sicmp = new IDIndexComparer64<TRow>(idrcSource);

			// Rows are sorted into the order of idrcSource; positions change, so the index must be
			// rebuilt after.
			_lstRows.Sort(sicmp);
			_riIndex.Rebuild();
		}

		internal void MoveFrom(DataRowCollection<TColumn, TRow> rcSource)
		{
			for (int intSrcIndex = 0; intSrcIndex < rcSource._lstRows.Count; intSrcIndex++)
			{
				var rowTemp = rcSource[intSrcIndex];

				// Cleared first because the _Owner setter throws when a row moves directly from
				// one non-null owner to another. Cells are not moved here;
				// DataStore.TransferDataFrom moves them separately.
				rowTemp._Owner = null;

				int intDestIndex = _lstRows.Count;

				_lstRows.Add(rowTemp);
				rowTemp._Owner = _dataStore;
				_riIndex.Add(rowTemp, intDestIndex);
			}

			// The source list is emptied and its index rebuilt to match, leaving the source with
			// no rows.
			rcSource._lstRows.Clear();
			rcSource._riIndex.Rebuild();
		}

		#endregion Methods

		#region Helpers

		/// <summary>
		/// Checks that the index in within the range.
		/// </summary>
		private int _CleanIndex(int intIndex)
		{
			intIndex = Math.Max(0, intIndex);
			intIndex = Math.Min(_lstRows.Count, intIndex);
			return intIndex;
		}


		#endregion Helpers
	}
}
