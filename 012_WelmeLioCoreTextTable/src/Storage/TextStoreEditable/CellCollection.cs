/*
 * Keeps the non-empty string values of a table's cells in one dictionary keyed by a 64-bit cell
 * ID, which packs a row ID and a column ID. Single writes go through _Add and _Remove. These count
 * each real change in ChangeCount and raise CellChanged unless Loading is set. CaptureApply and
 * the chunk MoveFrom apply the same per-cell rules in bulk, so an empty or null value deletes the
 * cell rather than being stored. Binary writing and reading pair up: a count, then each ID and its
 * value, with IDs remapped through an IIDMap on read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using WelmeLio.Core.Collections.IDCollection;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Capture.Interface;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Capture.Model;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Events;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Shared;

namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable
{
    [Serializable]
    internal sealed class CellCollection : ICellCollection
    {
        /// <summary>
        /// Holds only non-empty values, keyed by the packed ID from _MakeCellID.
        /// </summary>
        private IDDictionary64Hybrid<string>            _dictCells = new IDDictionary64Hybrid<string>();
        /// <summary>
        /// While true, _Add and _Remove change the dictionary without touching the change count or
        /// raising events.
        /// </summary>
        private bool                                    _bLoading;
        /// <summary>
        /// Rises once for each actual value change, each non-empty Clear and each non-empty
        /// MoveFrom(CellCollection). Comparing two readings therefore shows whether anything was
        /// altered in between.
        /// </summary>
        private int                                     _intChangeCount;

        /// <summary>
        /// A single args object is rewritten and passed for every event. A handler sees its
        /// contents replaced by the next change, so it must copy what it needs before returning.
        /// </summary>
        [NonSerialized]
        private CellChangedEventArgs                    _cceaCached = new CellChangedEventArgs();

        /// <summary>
        /// Non-serialized fields are not restored by deserialization, so the reused event args are
        /// rebuilt here before any event can fire.
        /// </summary>
        [OnDeserialized]
        private void _OnDeserialized(StreamingContext context)
        {
            _cceaCached = new CellChangedEventArgs();
        }

        public CellCollection()
        { }

        /// <summary>
        /// Copies entries one by one into this collection's own dictionary, so later edits to
        /// either collection don't reach the other. The source's change count and event handlers
        /// are not carried over.
        /// </summary>
        public CellCollection(CellCollection ccCopy)
        {
            foreach (var akvpCell in ccCopy._dictCells)
            {
                _dictCells.Set(akvpCell.Key, akvpCell.Value);
            }
        }

        /// <summary>
        /// Each stored ID is passed through idMap. Cells therefore land on the row and column IDs
        /// assigned during this load, not on the IDs written in the stream.
        /// </summary>
        public CellCollection(BinaryReader binaryReader, IIDMap idMap)
        {
            // currently required assumption: row-id and col-id are populated
            // with the data column & row records first, then read cells.
            // removes need to ensure columns and rows are ordered, etc.
            for (int i = binaryReader.ReadInt32(); i > 0; i--)
            {
                ulong ulngCellIDSource             = binaryReader.ReadUInt64();
                ulong ulngCellIDActual             = idMap.MapCellID(ulngCellIDSource);
                string strValue                    = binaryReader.ReadString();
                _dictCells.Set(ulngCellIDActual, strValue);
            }
        }

        /// <summary>
        /// This layout must match the reading constructor exactly: an Int32 count, then for each
        /// cell the UInt64 ID followed by the string value.
        /// </summary>
        public void WriteBinary(BinaryWriter binaryWriter)
        {
            // currently required assumption: row-id and col-id are populated
            // with the data column & row records first, then write cells.
            // removes need to ensure columns and rows are ordered, etc.
            binaryWriter.Write(_dictCells.Count);
            foreach (var akvpCell in _dictCells)
            {
                binaryWriter.Write(akvpCell.Key);
                binaryWriter.Write(akvpCell.Value);
            }
        }

        //
        // Properties
        //
        public int Count => _dictCells.Count;

        public bool Loading
        {
            get { return _bLoading; }
            set { _bLoading = value; }
        }

        public int ChangeCount
        {
            get { return _intChangeCount; }
            set { _intChangeCount = value; }
        }

        //
        // Methods
        //
        public string this[IColumnEx column, IRowEx row]
        {
            get
            {
                ulong ulngCellID = _MakeCellID(column.ID, row.ID);
                return _dictCells.Get(ulngCellID);
            }
            // Routed through _Add, so assigning null or empty deletes the cell, and an actual
            // change is counted and announced.
            internal set
            {
                _Add(column.ID, row.ID, value);
            }
        }

        /// <summary>
        /// A read-only lookup taking raw IDs, packed the same way as the object-based indexer.
        /// </summary>
        public string this[uint column, ulong row]
        {
            get
            {
                ulong ulngCellID = _MakeCellID(column, row);
                return _dictCells.Get(ulngCellID);
            }
        }

        public void Add(Column column, Row row, string strValue)
        {
            _Add(column.ID, row.ID, strValue);
        }

        public void Remove(Column column, Row row)
        {
            _Remove(column.ID, row.ID);
        }

        public void Remove(IEnumerable<Column> columns, Row row)
        {
            foreach (Column column in columns)
            {
                _Remove(column.ID, row.ID);
            }
        }

        public void Remove(Column column, IEnumerable<Row> rows)
        {
            foreach (Row row in rows)
            {
                _Remove(column.ID, row.ID);
            }
        }

        /// <summary>
        /// Counts as one change only if something was stored. No per-cell events are raised.
        /// </summary>
        public void Clear()
        {
            if (_dictCells.Count > 0)
            {
                _intChangeCount++;
            }
            _dictCells.Clear();
        }

        // nb: use of *columns* rather than *column* because of projection
        public void DuplicateRow(IEnumerable<Column> columns, Row rowSource, Row rowDest)
        {
            // Only non-empty source values are written. Destination cells in columns where the
            // source is empty keep whatever they already held. Each write goes through _Add, so it
            // is counted and raises its own event.
            foreach (var column in columns)
            {
                string strValue = rowSource[column];
                if (!string.IsNullOrEmpty(strValue))
                {
                    _Add(column.ID, rowDest.ID, strValue);
                }
            }
        }

        //
        // Event Wiring
        //
        private event CellChangedEventHandler           _evtCellChanged;

        public event CellChangedEventHandler CellChanged
        {
            add    { _evtCellChanged += value; }
            remove { _evtCellChanged -= value; }
        }

        //
        // Capture Support
        //
        public void CaptureApply(IEditCaptureInt ccSource)
        {
            // Newest first, so a cell captured twice ends at the value it had before the first.
            foreach (CellRec cRec in Enumerable.Reverse(ccSource.CellChanges()))
            {
                string strOld;
                // An empty captured value stands for an absent cell, so the cell is removed. A
                // removal that finds nothing counts no change and raises nothing.
                if (string.IsNullOrEmpty(cRec.Value))
                {
                    if (_dictCells.TryRemove(cRec.CellID, out strOld))
                    {
                        _intChangeCount++;
                        if (_evtCellChanged != null)
                        {
                            _cceaCached.Update(CellChangedType.Deleted, cRec.CellID, strOld);
                            _evtCellChanged(this, _cceaCached);
                        }
                    }
                    continue;
                }

                // TrySet reports whether the key was new. The change is counted only when the old
                // value differs ordinally from the captured one, so re-applying an identical value
                // is silent.
                var bAdded = _dictCells.TrySet(cRec.CellID, cRec.Value, out strOld);
                if (string.CompareOrdinal(strOld, cRec.Value) != 0)
                {
                    _intChangeCount++;
                    if (_evtCellChanged != null)
                    {
                        _cceaCached.Update(bAdded ? CellChangedType.Added : CellChangedType.Changed, cRec.CellID, strOld);
                        _evtCellChanged(this, _cceaCached);
                    }
                }
            }
        }

        /// <summary>
        /// No CellChanged events are raised for moved cells. Both collections' change counts rise
        /// once, and only if the source held anything.
        /// </summary>
        public void MoveFrom(CellCollection ccSource)
        {
            if (ccSource._dictCells.Count > 0)
            {
                _intChangeCount++;
                ccSource._intChangeCount++;
            }

            // When the target is empty, it takes over the source's dictionary whole and the source
            // gets a fresh one. This avoids copying entry by entry.
            if (_dictCells.Count == 0)
            {
                _dictCells    = ccSource._dictCells;
                ccSource._dictCells = new IDDictionary64Hybrid<string>();
                return;
            }

            // Otherwise, source values overwrite target values with the same ID, and then the
            // source is emptied.
            foreach (var akvpCell in ccSource._dictCells)
            {
                _dictCells.Set(akvpCell.Key, akvpCell.Value);
            }
            ccSource._dictCells.Clear();
        }

        /// <summary>
        /// Unlike the CellCollection overload, this applies the _Add rules cell by cell without
        /// checking Loading. Events fire, changes are counted, and empty chunk values delete target
        /// cells.
        /// </summary>
        public void MoveFrom(CellChunk ccSource)
        {
            // authoritative parallel to CellCollection::MoveFrom, adapted for chunking style

            foreach (var akvpCell in ccSource.Cells)
            {
                if (!string.IsNullOrEmpty(akvpCell.Value))
                {
                    var bAdded = _dictCells.TrySet(akvpCell.Key, akvpCell.Value, out var strOld);
                    if (string.CompareOrdinal(strOld, akvpCell.Value) != 0)
                    {
                        _intChangeCount++;
                        if (_evtCellChanged != null)
                        {
                            _cceaCached.Update(bAdded ? CellChangedType.Added : CellChangedType.Changed, akvpCell.Key, strOld);
                            _evtCellChanged(this, _cceaCached);                            
                        }
                    }
                    continue;
                }

                if (_dictCells.TryRemove(akvpCell.Key, out var strOld2))
                {
                    _intChangeCount++;
                    if (_evtCellChanged != null)
                    {
                        _cceaCached.Update(CellChangedType.Deleted, akvpCell.Key, strOld2);
                        _evtCellChanged(this, _cceaCached);
                    }
                }
            }
            // The chunk's cells are consumed, so applying the same chunk again transfers nothing.
            ccSource.Cells.Clear();
        }

        //
        // CellID Dancing
        //
        public static ulong _MakeCellID(uint uintColID, ulong ulngRowID)
        {
            // The row ID goes into the top 40 bits and the column ID into the low 24; higher bits
            // of either are dropped. For example, column 5 and row 3 give (3 << 24) | 5 =
            // 0x3000005.
            const ulong ulRowMask = 0xFFFFFFFFFF000000;
            const ulong ulColMask = 0x0000000000FFFFFF;
            const int   intLowBits = 24;
            return ((ulngRowID << intLowBits) & ulRowMask) | (uintColID & ulColMask);
        }

        public static void _SplitCellID(ulong ulngCellID, out uint uintColID, out ulong ulngRowID)
        {
            const ulong ulRowMask = 0xFFFFFFFFFF000000;
            const ulong ulColMask = 0x0000000000FFFFFF;
            const int   intLowBits = 24;
            // Reverses _MakeCellID for IDs within those widths: 0x3000005 splits back into column
            // 5 and row 3.
            uintColID = (uint)(ulngCellID & ulColMask);
            ulngRowID = (ulngCellID & ulRowMask)     >> intLowBits;
        }

        //
        // Methods
        //
        private void _Add(uint columnID, ulong rowID, string strValue)
        {
            ulong  ulngCellID = _MakeCellID(columnID, rowID);

            // Loading path: a plain set or removal, with no change count and no event.
            if (_bLoading)
            {
                if (!string.IsNullOrEmpty(strValue))
                {
                    _dictCells[ulngCellID] = strValue;
                }
                else
                {
                    _dictCells.Remove(ulngCellID);
                }
                return;
            }

            // A non-empty value is set, and it is counted only if it differs ordinally from the
            // old value. The event reports Added for a new key and Changed otherwise.
            if (!string.IsNullOrEmpty(strValue))
            {
                bool bAdded = _dictCells.TrySet(ulngCellID, strValue, out var strOld);
                if (string.CompareOrdinal(strOld, strValue) != 0)
                {
                    _intChangeCount++;
                    if (_evtCellChanged != null)
                    {
                        _cceaCached.Update(bAdded ? CellChangedType.Added : CellChangedType.Changed, ulngCellID, strOld);
                        _evtCellChanged(this, _cceaCached);
                    }
                }
                return;
            }

            // A null or empty value deletes the cell. The change is counted and Deleted is raised
            // only if the cell existed.
            if (_dictCells.TryRemove(ulngCellID, out var strOldDel))
            {
                _intChangeCount++;
                if (_evtCellChanged != null)
                {
                    _cceaCached.Update(CellChangedType.Deleted, ulngCellID, strOldDel);
                    _evtCellChanged(this, _cceaCached);
                }
            }
        }

        private void _Remove(uint columnID, ulong rowID)
        {
            ulong ulngCellID = _MakeCellID(columnID, rowID);

            // Removal while loading skips counting and events, just as _Add does.
            if (_bLoading)
            {
                _dictCells.Remove(ulngCellID);
                return;
            }

            if (_dictCells.TryRemove(ulngCellID, out var strOldDel))
            {
                _intChangeCount++;
                if (_evtCellChanged != null)
                {
                    _cceaCached.Update(CellChangedType.Deleted, ulngCellID, strOldDel);
                    _evtCellChanged(this, _cceaCached);
                }
            }
        }
    }
}
