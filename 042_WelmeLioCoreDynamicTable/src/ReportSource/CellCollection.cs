/*
 * Stores a table's cell values in one map keyed by a 64-bit cell ID, with the column ID in the low
 * 24 bits and the row ID in the upper 40 bits. Edits go through _Add and _Remove. Unless Loading
 * is set, these skip no-op changes, bump ChangeCount and raise CellChanged with one reused args
 * object. The collection can be written to and read back from a binary stream, copied, or moved
 * wholesale into another collection. The capture methods either write values directly or replay a
 * CellCapture through the same change rules.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WelmeLio.Core.Collections.IDCollection;
using WelmeLio.Core.DynamicTable.Events;
using WelmeLio.Core.DynamicTable.Interfaces;
using WelmeLio.Core.DynamicTable.ReportSource.Capture;

namespace WelmeLio.Core.DynamicTable.ReportSource
{
	[Serializable]
	internal class CellCollection : WelmeLio.Core.DynamicTable.Interfaces.ICellCollection
	{
		public CellCollection() { }

		/// <summary>
		/// Copies each key and value reference; events, Loading and ChangeCount start at their
		/// defaults.
		/// </summary>
		public CellCollection(CellCollection ccCopy)
		{
			foreach (KeyValuePair<ulong, object> peCell in ccCopy._dictCells)
			{
				_dictCells.Set(peCell.Key, peCell.Value);
			}
		}

		/// <summary>
		/// Reads the layout WriteBinary produces: an Int32 count, then for each cell a UInt64 ID,
		/// an Int32 TypeCode and the value. Each stored ID is passed through idMap before use. Any
		/// TypeCode other than the five handled ones aborts the load with FileLoadException.
		/// </summary>
		public CellCollection(BinaryReader binaryReader, IIDMap idMap)
		{
			TypeCode tcCell;
			int intCount = binaryReader.ReadInt32();
			object objCell;
			ulong ulngCellID;

			while (intCount-- > 0)
			{
				ulngCellID = idMap.MapCellID(binaryReader.ReadUInt64());
				tcCell = (TypeCode)binaryReader.ReadInt32();

				switch (tcCell)
				{
					case TypeCode.Boolean:
						objCell = binaryReader.ReadBoolean();
						break;
					case TypeCode.DateTime:
						// A DateTime is stored as its ToBinary Int64, so its Kind survives the
						// round trip.
						objCell = DateTime.FromBinary(binaryReader.ReadInt64());
						break;
					case TypeCode.Decimal:
						objCell = binaryReader.ReadDecimal();
						break;
					case TypeCode.String:
						objCell = binaryReader.ReadString();
						break;
					case TypeCode.Int64:
						objCell = binaryReader.ReadInt64();
						break;
					default:
						throw new FileLoadException("Unhandled serialization type");
				}

				// Set is used here rather than _Add, so loading raises no events and leaves
				// ChangeCount alone.
				_dictCells.Set(ulngCellID, objCell);
			}
		}

		/// <summary>
		/// Only bool, DateTime, decimal, string and long values can be written. Any other stored
		/// type, such as an int, throws FileLoadException partway through, after the count and the
		/// earlier cells have already been written.
		/// </summary>
		public void WriteBinary(BinaryWriter binaryWriter)
		{
			TypeCode tcCell;
			binaryWriter.Write(_dictCells.Count);

			foreach (KeyValuePair<ulong, object> peCell in _dictCells)
			{
				tcCell = Type.GetTypeCode(peCell.Value.GetType());
				binaryWriter.Write(peCell.Key);
				binaryWriter.Write((int)tcCell);

				switch (tcCell)
				{
					case TypeCode.Boolean:
						binaryWriter.Write((bool)peCell.Value);
						break;
					case TypeCode.DateTime:
						binaryWriter.Write(((DateTime)peCell.Value).ToBinary());
						break;
					case TypeCode.Decimal:
						binaryWriter.Write((decimal)peCell.Value);
						break;
					case TypeCode.String:
						binaryWriter.Write((string)peCell.Value);
						break;
					case TypeCode.Int64:
						binaryWriter.Write((long)peCell.Value);
						break;
					default:
						throw new FileLoadException("Unhandled serialization type");
				}
			}
		}

		#region ICellCollection Members

		#region Properties

		public int Count
		{
			get { return _dictCells.Count; }
		}

		/// <summary>
		/// While true, _Add and _Remove write straight to the map without counting changes or
		/// raising CellChanged.
		/// </summary>
		public bool Loading
		{
			get { return _bLoading; }
			set { _bLoading = value; }
		}

		/// <summary>
		/// Grows by one for each effective cell change, and by one for a whole Clear or a MoveFrom
		/// of a non-empty source; the setter lets it be reset.
		/// </summary>
		public int ChangeCount
		{
			get { return _intChangeCount; }
			set { _intChangeCount = value; }
		}

		public object this[Column column, Row row]
		{
			get
			{
				ulong ulngCellID = _MakeCellID(column.ID, row.ID);

				return _dictCells.Get(ulngCellID);
			}
			// The setter goes through _Add, so assigning null deletes the cell.
			internal set { this._Add(column.ID, row.ID, value); }
		}
		#endregion Properties

		#region  Event Properties

		public event CellChangedEventHandler CellChanged
		{
			add { _evtCellChanged += value; }
			remove { _evtCellChanged -= value; }
		}
		#endregion Event Properties

		#region Methods

		public void Add(Column column, Row row, object objValue)
		{
			this._Add(column.ID, row.ID, objValue);
		}

		public void Remove(Column column, Row row)
		{
			this._Remove(column.ID, row.ID);
		}

		public void Remove(IEnumerable<Column> columns, Row row)
		{
			foreach (Column columnTest in columns)
			{
				this._Remove(columnTest.ID, row.ID);
			}
		}

		public void Remove(Column column, IEnumerable<Row> rows)
		{
			foreach (Row rowTest in rows)
			{
				this._Remove(column.ID, rowTest.ID);
			}
		}

		/// <summary>
		/// Counts the whole clear as one change and raises no CellChanged events for the removed
		/// cells.
		/// </summary>
		public void Clear()
		{
			if (_dictCells.Count > 0) _intChangeCount++;
			_dictCells.Clear();
		}

		/// <summary>
		/// Only non-null source values are copied, so a destination cell whose source cell is empty
		/// keeps its old value rather than being cleared.
		/// </summary>
		public void DuplicateRow(IEnumerable<Column> columns, Row rowSource, Row rowDest)
		{
			object objValue;
			foreach (Column colOld in columns)
			{
				objValue = this[colOld, rowSource];
				if (objValue != null)
					this._Add(colOld.ID, rowDest.ID, objValue);
			}
		}

		/// <summary>
		/// Writes straight into the map under a ready-made cell ID, bypassing Loading, change
		/// counting and events.
		/// </summary>
		public void CaptureAdd(ulong ulRef, object objValue)
		{
			this._dictCells[ulRef] = objValue;
		}

		/// <summary>
		/// Applies captured values like _Add: null deletes, equal values are skipped, other changes
		/// count and raise events. Newest first, so a cell captured twice ends at its oldest value.
		/// </summary>
		public void CaptureApply(CellCapture ccSource)
		{
			object objOldValue = null;
			bool bIsNew;

			foreach (CellCapture.Cell cellTest in Enumerable.Reverse(ccSource))
			{
				if (cellTest.Value != null)
				{
					bIsNew = _dictCells.TrySet(cellTest.ID, cellTest.Value, out objOldValue);

					if (!object.Equals(objOldValue, cellTest.Value))
					{
						this._intChangeCount++;

						if (_evtCellChanged != null)
						{
							_cceaCached.Update(bIsNew ? CellChangedType.Added : CellChangedType.Changed, cellTest.ID, objOldValue);
							_evtCellChanged(this, _cceaCached);
						}
					}
				}
				else
				{
					if (_dictCells.TryRemove(cellTest.ID, out objOldValue))
					{
						this._intChangeCount++;

						if (_evtCellChanged != null)
						{
							_cceaCached.Update(CellChangedType.Deleted, cellTest.ID, objOldValue);
							_evtCellChanged(this, _cceaCached);
						}
					}
				}
			}
		}

		/// <summary>
		/// Moves every cell from ccSource into this collection and leaves ccSource empty. Both
		/// change counts go up once when anything moves, and no CellChanged events are raised.
		/// </summary>
		public void MoveFrom(CellCollection ccSource)
		{
			if (ccSource._dictCells.Count > 0)
			{
				this._intChangeCount++;
				ccSource._intChangeCount++;
			}

			// With an empty destination, the source's map object is taken over and the source gets
			// a new one, so no per-cell copy is needed.
			if (_dictCells.Count == 0)
			{
				_dictCells = ccSource._dictCells;
				ccSource._dictCells = new IDDictionary64Hybrid<object>();
			}
			else
			{
				// Otherwise the cells are merged, and source values overwrite any existing cell
				// with the same ID.
				foreach (KeyValuePair<ulong, object> item in ccSource._dictCells)
				{
					_dictCells.Set(item.Key, item.Value);
				}

				ccSource._dictCells.Clear();
			}
		}
		#endregion Methods

		#endregion

		#region Private Methods

		/// <summary>
		/// Example: column 5 and row 2 give (2 &lt;&lt; 24) | 5 = 0x2000005. Column bits above the
		/// low 24 and row bits above the low 40 are dropped by the masks.
		/// </summary>
		public static ulong _MakeCellID(uint uintColID, ulong ulngRowID)
		{
			return (ulngRowID << intLowBits) & ulRowMask | uintColID & ulColMask;
		}

		/// <summary>
		/// Inverse of _MakeCellID: 0x2000005 splits back into column 5 and row 2.
		/// </summary>
		public static void _SplitCellID(ulong ulngCellID, out uint uintColID, out ulong ulngRowID)
		{
			uintColID = (uint)(ulngCellID & ulColMask);
			ulngRowID = (ulngCellID & ulRowMask) >> intLowBits;
		}

		private void _Add(uint columnID, ulong rowID, object objValue)
		{
			ulong ulngCellID = _MakeCellID(columnID, rowID);

			if (_bLoading)
			{
				if (objValue != null)
					_dictCells[ulngCellID] = objValue;
				else
					_dictCells.Remove(ulngCellID);
			}
			else
			{
				object objOldValue = null;
				bool bIsNew;

				if (objValue != null)
				{
					// TrySet reports whether the key was new and returns the value it replaced,
					// which decides between an Added and a Changed event.
					bIsNew = _dictCells.TrySet(ulngCellID, objValue, out objOldValue);

					// object.Equals compares boxed values by content, so writing 5L over 5L is not
					// counted and raises nothing.
					if (!object.Equals(objOldValue, objValue))
					{
						this._intChangeCount++;

						if (_evtCellChanged != null)
						{
							// The same args object is updated and passed to every event, so a
							// handler that keeps a reference sees it overwritten by the next
							// change.
							_cceaCached.Update(bIsNew ? CellChangedType.Added : CellChangedType.Changed, ulngCellID, objOldValue);
							_evtCellChanged(this, _cceaCached);
						}
					}
				}
				else
				{
					// Deleting an absent cell does nothing: no count and no event.
					if (_dictCells.TryRemove(ulngCellID, out objOldValue))
					{
						this._intChangeCount++;

						if (_evtCellChanged != null)
						{
							_cceaCached.Update(CellChangedType.Deleted, ulngCellID, objOldValue);
							_evtCellChanged(this, _cceaCached);
						}
					}
				}
			}
		}

		private void _Remove(uint columnID, ulong rowID)
		{
			ulong ulngCellID = _MakeCellID(columnID, rowID);

			if (_bLoading)
			{
				_dictCells.Remove(ulngCellID);
			}
			else
			{
				object objOldValue;
				if (_dictCells.TryRemove(ulngCellID, out objOldValue))
				{
					this._intChangeCount++;

					if (_evtCellChanged != null)
					{
						_cceaCached.Update(CellChangedType.Deleted, ulngCellID, objOldValue);
						_evtCellChanged(this, _cceaCached);
					}
				}
			}
		}

		[System.Runtime.Serialization.OnDeserialized]
		private void _OnDeserialized(System.Runtime.Serialization.StreamingContext context)
		{
			// The cached args object is NonSerialized, so it must be recreated here after
			// deserialization; otherwise the first raised event would fail on the null field.
			_cceaCached = new CellChangedEventArgs();
		}
		#endregion Private Methods

		#region Data Definition

		private event CellChangedEventHandler _evtCellChanged;
		private IDDictionary64Hybrid<object> _dictCells = new IDDictionary64Hybrid<object>();

		[NonSerialized]
		private CellChangedEventArgs _cceaCached = new CellChangedEventArgs();

		private bool _bLoading;
		private int _intChangeCount;

		private const ulong ulRowMask = 0xFFFFFFFFFF000000;
		private const ulong ulColMask = 0x0000000000FFFFFF;
		private const int intLowBits = 24;
		#endregion Data Definition
	}
}
