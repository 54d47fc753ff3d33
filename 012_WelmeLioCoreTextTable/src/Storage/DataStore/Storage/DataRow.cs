using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.TextTable.Storage.DataStore.Interface;
using WelmeLio.Core.TextTable.Storage.DataStore.Interface.Internal;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace WelmeLio.Core.TextTable.Storage.DataStore.Storage
{
	/// <summary>
	/// Generic data row class.
	/// </summary>
	public class DataRow<TColumn> : IDataRow, ICloneable
		where TColumn : Shared.Storage.DataColumn
	{
		#region Variables

		private IDataStoreInt _dataStore;
		private readonly ulong _lngID;

		#endregion Variables

		#region Constructor

		/// <summary>
		/// Protected constructor - always create a row via a factory.
		/// </summary>
		/// <param name="dataStore">The table that owns this row.</param>
		protected DataRow(IDataStore dataStore)
		{
			// The cast yields null for a store that does not implement IDataStoreInt, and the next
			// line would then throw.
			_dataStore = dataStore as IDataStoreInt;
			_lngID = _dataStore.IDFactory.NextRowID();
		}

		protected DataRow(IDataStore dataStore, IRowEx rowCopy, bool newID)
		{
			_dataStore = dataStore as IDataStoreInt;

			// With no source row, or when a new ID is asked for, a fresh ID is taken; otherwise
			// the copy keeps the source row's ID.
			if (rowCopy == null || newID)
				_lngID = _dataStore.IDFactory.NextRowID();
			else
				_lngID = rowCopy.ID;
		}

		protected internal DataRow(IDataStore dataStore, BinaryReader binaryReader)
		{
			_dataStore = dataStore as IDataStoreInt;
			// The ID is read back as saved, without drawing a new one from the store's ID factory.
			_lngID = binaryReader.ReadUInt64();
		}

		public void WriteBinary(BinaryWriter binaryWriter)
		{
			binaryWriter.Write(_lngID);
		}

		#endregion Constructor

		#region Properties

		public ulong ID { get { return _lngID; } }
		ulong IIdenifiable<ulong>.ID { get { return _lngID; } }

		/// <summary>
		/// Gets or sets a value at the specified column.
		/// </summary>
		public object this[TColumn column]
		{
			get { return _dataStore.Cells[column, this]; }
			set { _dataStore.Cells[column, this] = value; }
		}

		/// <summary>
		/// Gets or sets a value at the specified column.
		/// </summary>
		public object this[IColumnEx column]
		{
			get { return _dataStore.Cells[column, this]; }
			set { _dataStore.Cells[column, this] = value; }
		}

		/// <summary>
		/// Gets or sets a value at the specified column index.
		/// </summary>
		public object this[int index]
		{
			// The index is a column position in the store's column collection, not a column ID.
			get { return _dataStore.Cells[_dataStore.Columns[index], this]; }
			set { _dataStore.Cells[_dataStore.Columns[index], this] = value; }
		}

		/// <summary>
		/// Gets or sets a value at the specified IDataColumn.
		/// </summary>
		object IDataRow.this[IDataColumn column]
		{
			get { return _dataStore.Cells[column, this]; }
			set { _dataStore.Cells[column, this] = value; }
		}

		#endregion Properties

		#region Methods (List<TColumn> values)

		/// <summary>
		/// Checks if the item's value at the specified column is null.
		/// </summary>
		/// <returns>True if the value is null.</returns>
		public bool IsNull(TColumn column)
		{
			return (_dataStore.Cells[column, this] == null);
		}
		public bool SetValuesIfNull(TColumn column, object objValue)
		{
			return _dataStore.Cells.AddIfNull(column, this, objValue);
		}

		#endregion Methods (string values)

		#region Methods (index values)

		public object GetValue(IDataColumn column)
		{
			return _dataStore.Cells[column, this];
		}

		/// <summary>
		/// Gets all the items values.
		/// </summary>
		public object[] GetValues()
		{
			// Returns one entry per column in column order, with null for every empty cell.
			var rgobjValues = new object[_dataStore.Columns.Count];

			for (int intIndex = 0; intIndex < _dataStore.Columns.Count; intIndex++)
			{
				rgobjValues[intIndex] = _dataStore.Cells[_dataStore.Columns[intIndex], this];
			}

			return rgobjValues;
		}

		/// <summary>
		/// Sets the item's values.
		/// </summary>
		/// <param name="aobjSource">Array of values.</param>
		/// <returns>Returns the number of items copied.</returns>
		public int SetValues(object[] aobjSource)
		{
			// Extra source values beyond the column count are ignored; with fewer values the
			// remaining columns are left unchanged, and the return is the number written.
			int intTemp = 0,
				intSourceIndex = 0;

			foreach (IDataColumn columnTemp in _dataStore.Columns)
			{
				if (intSourceIndex < aobjSource.Length)
				{
					_dataStore.Cells[columnTemp, this] = aobjSource[intSourceIndex];
					intTemp++;
				}

				intSourceIndex++;
			}

			return intTemp;
		}

		/// <summary>
		/// Copies all the source values to this instance.
		/// </summary>
		/// <returns>Returns the number of items copied.</returns>
		public int CopyFrom(DataRow<TColumn> rowSource)
		{
			int intTemp = 0;

			// Reads the source row through this row's store, so the source is expected to share
			// this store's cells; a null source cell clears the cell here.
			foreach (IDataColumn columnTemp in _dataStore.Columns)
			{
				_dataStore.Cells[columnTemp, this] = _dataStore.Cells[columnTemp, rowSource];
				intTemp++;
			}

			return intTemp;
		}

		/// <summary>
		/// Copies all the values except for the ones to exclude from the source values to this instance.
		/// </summary>
		/// <returns>Returns the number of items copied.</returns>
		public int CopyFrom(DataRow<TColumn> rowSource, HashSet<uint> columnIDsExclude)
		{
			int intTemp = 0;

			foreach (IDataColumn columnTemp in _dataStore.Columns)
			{
				if (!columnIDsExclude.Contains(columnTemp.ID))
				{
					_dataStore.Cells[columnTemp, this] = _dataStore.Cells[columnTemp, rowSource];
					intTemp++;
				}
			}

			return intTemp;
		}

		/// <summary>
		/// A row counts as empty when every cell is null or an empty string; any other value,
		/// including zero or false, makes it non-empty.
		/// </summary>
		public bool IsEmpty()
		{
			foreach (IDataColumn columnTemp in _dataStore.Columns)
			{
				object objTemp = _dataStore.Cells[columnTemp, this];

				if (objTemp != null)
				{
					string strTemp = objTemp as string;

					if (strTemp == null || strTemp.Length > 0)
						return false;
				}
			}

			return true;
		}

		/// <summary>
		/// The clone keeps this row's ID and store but copies no cell values.
		/// </summary>
		public object Clone()
		{
			return new DataRow<TColumn>(_dataStore as IDataStore, this, false);
		}

		#endregion Methods

		#region Internal Methods

		/// <summary>
		/// Gets or sets the row's owner.
		/// </summary>
		/// <remarks>
		/// Internal only
		/// </remarks>
		internal IDataStoreInt _Owner
		{
			get { return _dataStore; }
			set
			{
				// A row can be detached by setting null or attached to a store when detached, but
				// moving it straight from one store to another throws.
				if (!Object.Equals(value, _dataStore))
				{
					if (value != null && _dataStore != null)
						throw new ApplicationException("Row already in a table.");

					_dataStore = value;
				}
			}
		}

		#endregion Internal Methods
	}
}
