/*
 * Holds cell text in a dictionary keyed by a 64-bit cell ID packed from a column ID and a row ID,
 * and stores only non-empty values, so a missing key means an empty cell. A chunk can be copied
 * from another chunk, written to a binary stream, read back from the same layout, and edited
 * through column and row pairs. ChangeCount is a counter that callers can read and set; within
 * this class only Clear raises it, and only when Clear discards something.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WelmeLio.Core.Collections.IDCollection;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;

namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Shared {
    [Serializable]
    public sealed class CellChunk {
        private int _intChangeCount = 0;
        private IDDictionary64<string> _dictCells = new IDDictionary64<string>();

        public CellChunk() { }

        /// <summary>
        /// Copies the entries one by one; ChangeCount is not copied, so the new chunk starts at
        /// zero.
        /// </summary>
        public CellChunk(CellChunk ccCopy) {
            foreach (var kvpValue in ccCopy._dictCells) {
                _dictCells.Set(kvpValue.Key, kvpValue.Value);
            }
        }

        /// <summary>
        /// Reads the layout written by WriteBinary: an Int32 count, then that many pairs of a
        /// UInt64 cell ID and a length-prefixed string. A count of zero or less gives an empty
        /// chunk.
        /// </summary>
        public CellChunk(BinaryReader binaryReader) {
            int nCount = binaryReader.ReadInt32();
            while (nCount > 0) {
                ulong ulongCellID = binaryReader.ReadUInt64();
                string str = binaryReader.ReadString();
                _dictCells.Set(ulongCellID, str);
                nCount--;
            }
        }

        public void WriteBinary(BinaryWriter binaryWriter) {
            binaryWriter.Write(_dictCells.Count);
            foreach (var kvpCell in _dictCells) {
                binaryWriter.Write(kvpCell.Key);
                binaryWriter.Write(kvpCell.Value);
            }
        }

        public int Count => _dictCells.Count;

        public int ChangeCount {
            get => _intChangeCount;
            set => _intChangeCount = value;
        }

        internal IDDictionary64<string> Cells => _dictCells;

        public string this[IColumnEx column, IRowEx row] {
            get {
                ulong ulongCellID = CellCollection._MakeCellID(column.ID, row.ID);
                return _dictCells.Get(ulongCellID);
            }

            // The setter goes through _Add, so assigning null or an empty string removes the cell
            // instead of storing it.
            internal set => _Add(column.ID, row.ID, value);
        }

        public void Add(Column column, Row row, string strValue) {
            _Add(column.ID, row.ID, strValue);
        }

        public void Remove(Column column, Row row) {
            _Remove(column.ID, row.ID);
        }

        public void Remove(IEnumerable<Column> columns, Row row) {
            foreach (var col in columns) {
                _Remove(col.ID, row.ID);
            }
        }

        public void Remove(Column column, IEnumerable<Row> rows) {
            foreach (var row in rows) {
                _Remove(column.ID, row.ID);
            }
        }

        public void Clear() {
            if (_dictCells.Count > 0) {
                _intChangeCount++;
            }
            _dictCells.Clear();
        }

        // Internal Functions
        private void _Add(uint columnID, ulong rowID, string strValue) {
            ulong cellID = CellCollection._MakeCellID(columnID, rowID);
            // Null or empty values delete the entry, which keeps the rule that a missing key means
            // an empty cell and keeps Count equal to the number of non-empty cells.
            if (!string.IsNullOrEmpty(strValue)) {
                _dictCells[cellID] = strValue;
            } else {
                _dictCells.Remove(cellID);
            }
        }

        private void _Remove(uint columnID, ulong rowID) {
            ulong cellID = CellCollection._MakeCellID(columnID, rowID);
            _dictCells.Remove(cellID);
        }
    }
}
