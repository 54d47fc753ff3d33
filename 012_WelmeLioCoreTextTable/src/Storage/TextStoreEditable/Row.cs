/*
 * A row is identified by a ulong ID and holds no cell values itself. Every value accessor reads or
 * writes the owning cell store's Cells, keyed by column and row, and uses the owner's Columns to
 * turn positions or names into columns. The ID comes from the owner's IDFactory, is given
 * explicitly, is copied from another row, or is read from binary and mapped through an IIDMap.
 */
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.TextTable.Storage.Shared;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable
{
    using TextTable = WelmeLio.Core.TextTable;

    /// <summary>
    /// A row of the table; its cell values are read from and written to the owning cell store.
    /// </summary>
    [Serializable]
    public sealed class Row : ITextRow, IRowEx, IIdenifiable<ulong>, ICloneable
    {
        /// <summary>
        /// Not serialized, so it is null after deserialization until _Owner is assigned.
        /// </summary>
        [NonSerialized]
        private ICellStore _tblOwner;
        private readonly ulong _lngID;

        #region Constuctor

        internal Row(ICellStore tblOwner)
        {
            _tblOwner = tblOwner;
            // The owner must be non-null here, because its IDFactory is dereferenced.
            _lngID = _tblOwner.IDFactory.NextRowID();
        }

        internal Row(ICellStore tblOwner, ulong lngID)
        {
            _tblOwner = tblOwner;
            _lngID = lngID;
        }

        internal Row(ICellStore tblOwner, Row rowCopy)
        {
            _tblOwner = tblOwner;
            // The copy keeps the same ID, so it refers to the same cells in the store.
            _lngID = rowCopy._lngID;
        }

        internal Row(ICellStore tblOwner, BinaryReader binaryReader, IIDMap idMap)
        {
            _tblOwner = tblOwner;
            // Only the ID is stored in binary, and the cell values live in the store.
            _lngID = idMap.MapRowID(binaryReader.ReadUInt64());
        }

        public void WriteBinary(BinaryWriter binaryWriter)
        {
            binaryWriter.Write(_lngID);
        }

        #endregion Constuctor
        #region Member Access

        public ulong ID
        {
            get { return _lngID; }
        }

        public string this[IColumnEx column]
        {
            get { return _tblOwner.Cells[column, this]; }
            set { _tblOwner.Cells[column, this] = value; }
        }

        public string this[int columnIndex]
        {
            // The position is resolved through the owner's current column order.
            get { return _tblOwner.Cells[_tblOwner.Columns[columnIndex], this]; }
            set { _tblOwner.Cells[_tblOwner.Columns[columnIndex], this] = value; }
        }

        public string this[string strColumn]
        {
            get { return _tblOwner.Cells[_tblOwner.Columns[strColumn], this]; }
            set { _tblOwner.Cells[_tblOwner.Columns[strColumn], this] = value; }
        }

        public bool IsNull(Column column)
        {
            return (_tblOwner.Cells[column, this] == null);
        }

        public IEnumerable<string> EnumerateValues()
        {
            int nColumn = 0;
            ColumnCollection columns = _tblOwner.Columns;
            // The column count is re-read on each step, and values are produced lazily.
            while (nColumn < columns.Count)
            {
                yield return _tblOwner.Cells[columns[nColumn], this];
                nColumn++;
            }
        }

        /// <summary>
        /// Will extract the Values from the Current Row.
        /// </summary>
        /// <returns></returns>
        public string[] GetValues()
        {
            int nColumn = 0;
            ColumnCollection columns = _tblOwner.Columns;
            string[] aobjBuffer = new string[columns.Count];
            for (; nColumn < columns.Count; nColumn++)
                aobjBuffer[nColumn] = _tblOwner.Cells[columns[nColumn], this];
            return aobjBuffer;
        }

        /// <summary>
        /// Will extract the Values from the Current Row.
        /// </summary>
        /// <param name="aobjBuffer"></param>
        /// <returns></returns>
        public string[] GetValues(string[] aobjBuffer)
        {
            int nIndex = 0;
            // Fills at most the buffer's length. With 3 columns and a 5-slot buffer, slots 0 to 2
            // are set and slots 3 and 4 are left unchanged.
            foreach (Column column in _tblOwner.Columns)
                if (nIndex < aobjBuffer.Length)
                    aobjBuffer[nIndex++] = _tblOwner.Cells[column, this];
            return aobjBuffer;
        }

        /// <summary>
        /// Sets the Values in the Current Row Record, starting at the first column, Continuing across.
        /// </summary>
        /// <param name="aobjSource"></param>
        /// <returns></returns>
        public int SetValues(string[] aobjSource)
        {
            int nUpdateCount = 0;
            string objNewValue;
            int nValueIndex = 0;
            // Values are written in column order until the source runs out. The count returned is
            // the smaller of the column count and the source length.
            foreach (Column colCurrent in _tblOwner.Columns)
            {
                if (nValueIndex < aobjSource.Length)
                {
                    objNewValue = aobjSource[nValueIndex];
                    _tblOwner.Cells[colCurrent, this] = objNewValue;
                    nUpdateCount++;
                }
                nValueIndex++;
            }
            return nUpdateCount;
        }

        public void RemoveCells(IEnumerable<Column> listDelete)
        {
            _tblOwner.Cells.Remove(listDelete, this);
        }

        public bool IsEmpty()
        {
            string value;
            foreach (Column column in _tblOwner.Columns)
            {
                value = _tblOwner.Cells[column, this];
                // Both null and "" count as empty, and a row with no columns is empty.
                if (value != null && value.Length > 0)
                    return false;
            }
            return true;
        }
        #endregion

        #region ICloneable

        public object Clone()
        {
            // The clone shares this row's owner and ID.
            return new Row(_tblOwner, this);
        }
        #endregion

        #region Internal Access

        internal ICellStore _Owner
        {
            get { return _tblOwner; }
            set
            {
                // A row can be attached when it has no owner or detached by assigning null. Moving
                // it directly from one owner to another throws.
                if (!ReferenceEquals(_tblOwner, value))
                    if (value != null && _tblOwner != null)
                        throw new ApplicationException("Row already in a table.");
                    else
                        _tblOwner = value;
            }
        }

        #endregion
    }
}
