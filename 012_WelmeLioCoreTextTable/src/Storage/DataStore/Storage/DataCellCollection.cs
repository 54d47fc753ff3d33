/*
 * Keeps a table's cell values sparsely in one dictionary keyed by a 64-bit cell ID that
 * CellHelper.MakeCellID builds from a column ID and a row ID. Typed indexers, interface indexers
 * and the Add, AddIfNull and Remove overloads all reduce to that key through the private helpers,
 * and setting a cell to null deletes its entry rather than storing null. The BinaryReader
 * constructor and WriteBinary are mirror images and must change together. MoveFrom and the copy
 * constructor transfer whole dictionaries between collections of the same generic type.
 */
using WelmeLio.Core.Collections.IDCollection;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.TextTable.Storage.DataStore.Interface.Internal;
using WelmeLio.Core.TextTable.Storage.Shared.Constants;
using WelmeLio.Core.TextTable.Storage.Shared.Helper;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace WelmeLio.Core.TextTable.Storage.DataStore.Storage
{
	internal class DataCellCollection<TColumn, TRow> : IDataCellCollection
		where TColumn : IIdenifiable<uint>
		where TRow : IIdenifiable<ulong>
	{
		#region Variables

		/// <summary>
		/// Only cells set to a non-null value through the helpers get an entry, so Count is the
		/// number of such cells, not columns times rows.
		/// </summary>
		private IDDictionary64<object> _dictCells = new IDDictionary64<object>();

		#endregion Variables

		#region Constructors

		internal DataCellCollection()
		{}

		internal DataCellCollection(DataCellCollection<TColumn, TRow> ccCopy)
		{
			foreach (KeyValuePair<ulong, object> kvpTemp in ccCopy._dictCells)
			{
				_dictCells.Set(kvpTemp.Key, kvpTemp.Value);
			}
		}

		public DataCellCollection(BinaryReader binaryReader)
		{
			// The record layout is count, then for each cell its ID, its TypeCode as an int, for
			// TypeCode Object its StorageType as an int, then the value; it must match WriteBinary
			// exactly.
			int intCount = binaryReader.ReadInt32();
			// The post-decrement runs the body exactly intCount times, e.g. 3 gives three passes;
			// zero or a negative count reads nothing.
			while (intCount-- > 0)
			{
				ulong lngCellID = binaryReader.ReadUInt64();
				TypeCode enumTypeCode = (TypeCode)binaryReader.ReadInt32();
				object objValue;

				switch (enumTypeCode)
				{
					case TypeCode.Boolean:
						objValue = binaryReader.ReadBoolean();
						break;

					case TypeCode.DateTime:
						// FromBinary is the inverse of the ToBinary call in WriteBinary, so the
						// DateTimeKind survives the round trip.
						objValue = DateTime.FromBinary(binaryReader.ReadInt64());
						break;

					case TypeCode.Decimal:
						objValue = binaryReader.ReadDecimal();
						break;

					case TypeCode.String:
						objValue = binaryReader.ReadString();
						break;

					case TypeCode.Int64:
						objValue = binaryReader.ReadInt64();
						break;

					case TypeCode.Double:
						objValue = binaryReader.ReadDouble();
						break;

					// Guid, TimeSpan, DateTimeOffset and byte arrays share TypeCode Object, so the
					// StorageType written after it tells them apart.
					case TypeCode.Object:
						switch ((StorageType)binaryReader.ReadInt32())
						{
							case StorageType.Binary:
								// The inner ReadInt32 is the length prefix that WriteBinary writes
								// before the bytes.
								objValue = binaryReader.ReadBytes(binaryReader.ReadInt32());
								break;

							case StorageType.Time:
								objValue = new TimeSpan(binaryReader.ReadInt64());
								break;

							case StorageType.DateTimeOffset:
								// The first long is DateTimeOffset.Ticks, the clock time at the
								// offset, and the second is the offset in ticks; together they
								// rebuild the same instant and offset.
								objValue = new DateTimeOffset(binaryReader.ReadInt64(), new TimeSpan(binaryReader.ReadInt64()));
								break;

							case StorageType.UniqueIdentifier:
								objValue = new Guid(binaryReader.ReadBytes(16));
								break;

							default:
								throw new FileLoadException("Unhandled serialization type");
						}
						break;

					// Only bool, DateTime, decimal, string, long, double, Guid, TimeSpan,
					// DateTimeOffset and byte array values survive a save and load; anything else
					// stops the load here.
					default:
						throw new FileLoadException("Unhandled serialization type");
				}

				_dictCells.Set(lngCellID, objValue);
			}
		}

		public void WriteBinary(BinaryWriter binaryWriter)
		{
			// This count is the intCount the loading constructor reads first.
			binaryWriter.Write(_dictCells.Count);
			TypeCode enumTypeCode;
			StorageType enumStorageType;

			foreach (KeyValuePair<ulong, object> kvpTemp in _dictCells)
			{
				// An int value has TypeCode Int32 and falls to the default branch, so a cell set
				// to an int cannot be saved; store numbers as long, double or decimal.
				enumTypeCode = Type.GetTypeCode(kvpTemp.Value.GetType());
				// Key, then type code, then value: the same order the constructor reads them in.
				binaryWriter.Write(kvpTemp.Key);
				binaryWriter.Write((int)enumTypeCode);

				switch (enumTypeCode)
				{
					case TypeCode.Boolean:
						binaryWriter.Write((bool)kvpTemp.Value);
						break;

					case TypeCode.DateTime:
						binaryWriter.Write(((DateTime)kvpTemp.Value).ToBinary());
						break;

					case TypeCode.Decimal:
						binaryWriter.Write((Decimal)kvpTemp.Value);
						break;

					case TypeCode.String:
						binaryWriter.Write((string)kvpTemp.Value);
						break;

					case TypeCode.Int64:
						binaryWriter.Write((Int64)kvpTemp.Value);
						break;

					case TypeCode.Double:
						binaryWriter.Write((double)kvpTemp.Value);
						break;

					case TypeCode.Object:
						// DatumHelper maps the CLR type to a StorageType; only Binary, Time,
						// DateTimeOffset and UniqueIdentifier have a writer below.
						enumStorageType = DatumHelper.SystemTypeToColumnType(kvpTemp.Value.GetType());
						binaryWriter.Write((int)enumStorageType);

						switch (enumStorageType)
						{
							case StorageType.Binary:
								// BinaryWriter.Write(byte[]) writes no length, so the length goes
								// first for ReadBytes on load.
								binaryWriter.Write(((byte[])kvpTemp.Value).Length);
								binaryWriter.Write((byte[])kvpTemp.Value);
								break;

							case StorageType.Time:
								binaryWriter.Write(((TimeSpan)kvpTemp.Value).Ticks);
								break;

							case StorageType.DateTimeOffset:
								binaryWriter.Write(((DateTimeOffset)kvpTemp.Value).Ticks);
								binaryWriter.Write(((DateTimeOffset)kvpTemp.Value).Offset.Ticks);
								break;

							case StorageType.UniqueIdentifier:
								binaryWriter.Write(((Guid)kvpTemp.Value).ToByteArray());
								break;

							default:
								throw new FileLoadException("Unhandled serialization type");
						}
						break;

					default:
						// The count and earlier cells are already written when this throws, so the
						// stream is left partly written.
						throw new FileLoadException("Unhandled serialization type");
				}
			}
		}

		#endregion Constructors

		#region Properties

		public int Count
		{
			get
			{
				return _dictCells.Count;
			}
		}

		/// <summary>
		/// The setter is internal, so code outside the assembly can only read cells through this
		/// indexer.
		/// </summary>
		public object this[TColumn column, TRow row]
		{
			get
			{
				ulong lngCellID = CellHelper.MakeCellID(column.ID, row.ID);
				return _dictCells.Get(lngCellID);
			}
			internal set
			{
				_Add(column.ID, row.ID, value);
			}
		}

		/// <summary>
		/// Uses the same ID-based key as the typed indexer, so both views see the same cells.
		/// </summary>
		object IDataCellCollection.this[IColumnEx column, Interface.IDataRow row]
		{
			get
			{
				ulong lngCellID = CellHelper.MakeCellID(column.ID, row.ID);
				return _dictCells.Get(lngCellID);
			}
			set
			{
				_Add(column.ID, row.ID, value);
			}
		}
		#endregion Properties

		#region Methods

		public void Add(TColumn column, TRow row, object objValue)
		{
			_Add(column.ID, row.ID, objValue);
		}

		/// <summary>
		/// Returns false and changes nothing when the cell already holds a non-null value; a null
		/// objValue deletes the cell and returns true.
		/// </summary>
		public bool AddIfNull(TColumn column, TRow row, object objValue)
		{
			return _AddIfNull(column.ID, row.ID, objValue);
		}

		public bool AddIfNull(IColumnEx column, Interface.IDataRow dataRow, object objValue)
		{
			return _AddIfNull(column.ID, dataRow.ID, objValue);
		}

		public void Remove(TColumn column, TRow row)
		{
			_Remove(column.ID, row.ID);
		}

		/// <summary>
		/// Deletes the row's cell in each given column; columns with no cell for the row are passed
		/// to Remove all the same.
		/// </summary>
		public void Remove(IEnumerable<TColumn> columns, TRow row)
		{
			foreach (TColumn columnTemp in columns)
			{
				_Remove(columnTemp.ID, row.ID);
			}
		}

		void IDataCellCollection.Remove(IEnumerable<IColumnEx> columns, Interface.IDataRow row)
		{
			foreach (IColumnEx columnTemp in columns)
			{
				_Remove(columnTemp.ID, row.ID);
			}
		}

		public void Remove(TColumn column, IEnumerable<TRow> rows)
		{
			foreach (TRow rowTemp in rows)
			{
				_Remove(column.ID, rowTemp.ID);
			}
		}

		void IDataCellCollection.Remove(IColumnEx column, IEnumerable<Interface.IDataRow> rows)
		{
			foreach (Interface.IDataRow rowTemp in rows)
			{
				_Remove(column.ID, rowTemp.ID);
			}
		}

		public void Clear()
		{
			_dictCells.Clear();
		}

		/// <summary>
		/// Only non-null source values are copied; a destination cell whose source cell is null
		/// keeps whatever it held before.
		/// </summary>
		public void DuplicateRow(IEnumerable<TColumn> columns, TRow rowSource, TRow rowDest)
		{
			foreach (TColumn columnTemp in columns)
			{
				object objTemp = this[columnTemp, rowSource];

				if (objTemp != null)
					_Add(columnTemp.ID, rowDest.ID, objTemp);
			}
		}

		/// <summary>
		/// The source value is read through the source row's own indexer, not this dictionary, so
		/// its cells need not be in this collection.
		/// </summary>
		public void DuplicateRow(IEnumerable<IDataColumn> columns, Interface.IDataRow rowSource, TRow rowDest)
		{
			foreach (IDataColumn columnTemp in columns)
			{
				object objTemp = rowSource[columnTemp];

				if (objTemp != null)
					_Add(columnTemp.ID, rowDest.ID, objTemp);
			}
		}
		/// <summary>
		/// When this collection is empty the source dictionary is taken over by reference and the
		/// source gets a new one, with no per-cell copying. Otherwise each source entry overwrites
		/// any entry with the same ID and the source is then cleared. Either way the source ends
		/// empty.
		/// </summary>
		public void MoveFrom(DataCellCollection<TColumn, TRow> ccSource)
		{
			if (_dictCells.Count == 0)
			{
				_dictCells = ccSource._dictCells;
				ccSource._dictCells = new IDDictionary64<object>();
				return;
			}

			foreach (KeyValuePair<ulong, object> kvpTemp in ccSource._dictCells)
			{
				_dictCells.Set(kvpTemp.Key, kvpTemp.Value);
			}

			ccSource._dictCells.Clear();
		}

		#endregion Methods

		#region Helpers

		private void _Add(uint columnID, ulong rowID, object objValue)
		{
			ulong lngCellID = CellHelper.MakeCellID(columnID, rowID);

			if (objValue != null)
				_dictCells[lngCellID] = objValue;
			else
				_dictCells.Remove(lngCellID);
		}

		/// <summary>
		/// Example: cell holds "a", value "b" gives false with "a" kept; cell empty, value "b"
		/// stores "b" and gives true.
		/// </summary>
		private bool _AddIfNull(uint columnID, ulong rowID, object objValue)
		{
			ulong lngCellID = CellHelper.MakeCellID(columnID, rowID);

			if (objValue != null)
			{
				if (_dictCells.TryGet(lngCellID, out object objExisting) &&
					objExisting != null)
				{
					return false;
				}

				_dictCells[lngCellID] = objValue;
			}
			else
				_dictCells.Remove(lngCellID);

			return true;
		}

		private void _Remove(uint columnID, ulong rowID)
		{
			ulong lngCellID = CellHelper.MakeCellID(columnID, rowID);
			_dictCells.Remove(lngCellID);
		}

		#endregion Helpers
	}
}
