/*
 * Holds a table of string cells in which a row object carries only a 64-bit ID and a link to its
 * store, and every value lives in the store's cell collection, keyed by column and row. TextRow
 * reads and writes its values through that cell collection. TextRowCollection keeps an ordered
 * list of rows and an ID index side by side, and every change to the list must also update the
 * index. It records which store owns a row through the row's _Owner setter. TextStore ties
 * columns, rows, cells and an ID factory together; binary output writes columns, rows and then
 * cells, and the reading constructors consume them in that same order.
 */
namespace WelmeLio.Core.TextTable.Storage.TextStore.Storage
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using WelmeLio.Core.Collections.Interfaces;
    using WelmeLio.Core.TextTable.Storage.Shared;
    using WelmeLio.Core.TextTable.Storage.Shared.Interface;
    using WelmeLio.Core.TextTable.Storage.Shared.Storage;
    using WelmeLio.Core.TextTable.Storage.TextStore.Interface;
    using WelmeLio.Core.TextTable.Storage.TextStore.Interface.Internal;

    /// <summary>
    /// A row stores no values of its own; each indexer and value method looks up the owning store's
    /// Cells with the pair (column, this row).
    /// </summary>
    public class TextRow<TColumn> : ITextRow, IRowEx, IIdenifiable<ulong>, ICloneable
        where TColumn : DataColumn, IDataColumn
    {
        /// <summary>
        /// The owning store, cast with as, so a store that does not implement ITextStoreInt leaves
        /// this null; it can later be changed only through _Owner.
        /// </summary>
        ITextStoreInt _textStore;
        readonly ulong _lngID;

        protected TextRow(ITextStore textStore)
        {
            _textStore = textStore as ITextStoreInt;
            // A fresh ID is drawn from the store's IDFactory, so IDs are handed out per store.
            _lngID = _textStore.IDFactory.NextRowID();
        }

        /// <summary>
        /// Copies only the identity of rowCopy, never its cell values. The source ID is reused
        /// unless rowCopy is null or newID is true; Clone passes false, so a clone carries the same
        /// ID as its source.
        /// </summary>
        protected TextRow(ITextStore textStore, ITextRow rowCopy, bool newID)
        {
            _textStore = textStore as ITextStoreInt;
            if(rowCopy == null || newID)
            {
                _lngID = _textStore.IDFactory.NextRowID();
            }
            else
            {
                _lngID = rowCopy.ID;
            }
        }

        protected internal TextRow(ITextStore textStore, BinaryReader binaryReader)
        {
            _textStore = textStore as ITextStoreInt;
            // Reads exactly one UInt64, which mirrors WriteBinary; cell values are read separately
            // by the store's cell collection.
            _lngID = binaryReader.ReadUInt64();
        }

        public void WriteBinary(BinaryWriter binaryWriter)
        {
            // Only the ID is written; the row's values are serialized by the cell collection,
            // after all rows.
            binaryWriter.Write(_lngID);
        }

        public UInt64 ID
        {
            get
            {
                return _lngID;
            }
        }

        ulong IIdenifiable<ulong>.ID
        {
            get
            {
                return _lngID;
            }
        }

        public string this[TColumn column]
        {
            get
            {
                return _textStore.Cells[column, this];
            }
            set
            {
                _textStore.Cells[column, this] = value;
            }
        }

        public string this[IColumnEx column]
        {
            get
            {
                return _textStore.Cells[column, this];
            }
            set
            {
                _textStore.Cells[column, this] = value;
            }
        }

        /// <summary>
        /// The int is a position in the store's Columns, resolved to a column before the cell
        /// lookup.
        /// </summary>
        public string this[int index]
        {
            get
            {
                return _textStore.Cells[_textStore.Columns[index], this];
            }
            set
            {
                _textStore.Cells[_textStore.Columns[index], this] = value;
            }
        }

        string ITextRow.this[IColumnEx column]
        {
            get
            {
                return _textStore.Cells[column, this];
            }
            set
            {
                _textStore.Cells[column, this] = value;
            }
        }

        public bool IsNull(TColumn column)
        {
            // A cell holding an empty string is not null here, whereas IsEmpty treats empty and
            // null alike.
            return _textStore.Cells[column, this] == null;
        }

        public bool SetValuesIfNull(TColumn column, string objValue)
        {
            // Passes the result of the cell collection's AddIfNull straight through.
            return _textStore.Cells.AddIfNull(column, this, objValue);
        }

        public string GetValue(IDataColumn column)
        {
            return _textStore.Cells[column, this];
        }

        public string[] GetValues()
        {
            int intIndex;
            // One slot per column, in column order, so slot i holds the value of Columns[i].
            string[] aobjValues = new string[_textStore.Columns.Count];

            for(intIndex = 0; intIndex < _textStore.Columns.Count; intIndex++)
            {
                aobjValues[intIndex] = _textStore.Cells[_textStore.Columns[intIndex], this];
            }

            return aobjValues;
        }

        public int GetValues(IList<string> rowBuffer)
        {
            int intIndex;

            // The buffer is cleared first, so any earlier content is discarded; for an ordinary
            // list, the returned count then equals the number of columns.
            rowBuffer.Clear();
            for(intIndex = 0; intIndex < _textStore.Columns.Count; intIndex++)
            {
                rowBuffer.Add(_textStore.Cells[_textStore.Columns[intIndex], this]);
            }

            return rowBuffer.Count;
        }

        /// <summary>
        /// Values are matched to columns by position. Columns past the end of the source keep their
        /// values, and extra source entries are ignored. With 3 columns and 2 values, columns 0 and
        /// 1 are set and 2 is returned; with 2 columns and 5 values, 2 is returned.
        /// </summary>
        public int SetValues(string[] aobjSource)
        {
            int intCount = 0;
            int intSource = 0;

            foreach(IDataColumn columnEach in _textStore.Columns)
            {
                if(intSource < aobjSource.Length)
                {
                    _textStore.Cells[columnEach, this] = aobjSource[intSource];
                    intCount++;
                }
                intSource++;
            }

            return intCount;
        }

        /// <summary>
        /// Same positional matching as the array overload, bounded by the list's Count.
        /// </summary>
        public int SetValues(IList<string> aobjSource)
        {
            int intCount = 0;
            int intIndex = 0;

            foreach(IDataColumn columnEach in _textStore.Columns)
            {
                if(intIndex < aobjSource.Count)
                {
                    _textStore.Cells[columnEach, this] = aobjSource[intIndex];
                    intCount++;
                }
                intIndex++;
            }

            return intCount;
        }

        /// <summary>
        /// The source values are read from this row's own store's Cells, not from the source row's
        /// store, for every column; the count returned equals the column count.
        /// </summary>
        public int CopyFrom(TextRow<TColumn> rowSource)
        {
            int intCount = 0;
            foreach(IDataColumn columnEach in _textStore.Columns)
            {
                _textStore.Cells[columnEach, this] = _textStore.Cells[columnEach, rowSource];
                intCount++;
            }

            return intCount;
        }

        public int CopyFrom(TextRow<TColumn> rowSource, HashSet<UInt32> columnIDsExclude)
        {
            int intCount = 0;
            foreach(IDataColumn columnEach in _textStore.Columns)
            {
                // Column IDs are compared as UInt32. With 4 columns and the ID of one of them in
                // the set, 3 values are copied and 3 is returned.
                if(!columnIDsExclude.Contains(columnEach.ID))
                {
                    _textStore.Cells[columnEach, this] = _textStore.Cells[columnEach, rowSource];
                    intCount++;
                }
            }

            return intCount;
        }

        /// <summary>
        /// Returns false at the first value that is neither null nor empty; a store with no columns
        /// makes every row empty.
        /// </summary>
        public bool IsEmpty()
        {
            string strValue;
            foreach(IDataColumn columnEach in _textStore.Columns)
            {
                strValue = _textStore.Cells[columnEach, this];
                if(strValue != null && strValue.Length > 0)
                {
                    return false;
                }
            }

            return true;
        }

        public object Clone()
        {
            // The clone belongs to the same store and has the same ID, but it is not added to any
            // row collection and no cell values are copied here.
            return new TextRow<TColumn>(_textStore as ITextStore, this, false);
        }

        /// <summary>
        /// Guards ownership. Setting the current store again does nothing, and setting null
        /// detaches the row. Setting a different store while one is already set throws. A row of
        /// store A assigned to B throws, while null then B succeeds.
        /// </summary>
        internal ITextStoreInt _Owner
        {
            get
            {
                return _textStore;
            }
            set
            {
                if(!object.Equals(value, _textStore))
                {
                    if(value != null && _textStore != null)
                    {
                        throw new ApplicationException("Row already in a table.");
                    }
                    _textStore = value;
                }
            }
        }
    }

    /// <summary>
    /// Keeps rows in list order plus an IDIndex64 that maps rows and IDs to positions; each
    /// mutating method updates both.
    /// </summary>
    public class TextRowCollection<TColumn, TRow> : ITextRowCollection, IEnumerable<ITextRow>, IEnumerable
        where TColumn : DataColumn, IDataColumn
        where TRow : TextRow<TColumn>, ITextRow
    {
        readonly ITextStoreInt _textStore;
        readonly List<TRow> _lstRows = new List<TRow>();
        readonly WelmeLio.Core.Collections.IDCollection.IDIndex64<TRow> _riIndex;

        internal TextRowCollection(ITextStore textStore)
        {
            _textStore = textStore as ITextStoreInt;
            // The index is built over the same list instance, but entries are still added
            // explicitly with their positions.
            _riIndex = new WelmeLio.Core.Collections.IDCollection.IDIndex64<TRow>(_lstRows);
        }

        internal TextRowCollection(ITextStoreInt textStore, TextRowCollection<TColumn, TRow> rcCopy)
        {
            int intIndex = 0;

            _textStore = textStore;
            _riIndex = new WelmeLio.Core.Collections.IDCollection.IDIndex64<TRow>(_lstRows);

            for(; intIndex < rcCopy._lstRows.Count; intIndex++)
            {
                // The store's factory makes the copy, so it has the row type of this store, keeps
                // the source row's ID and is owned by this store.
                var rNew = _textStore.FactoryText.CreateRow(_textStore as ITextStore, rcCopy._lstRows[intIndex]) as TRow;
                _lstRows.Add(rNew);
                _riIndex.Add(rNew, intIndex);
                // Each kept ID is reported to this store's IDFactory through SyncRowID.
                _textStore.IDFactory.SyncRowID(rNew.ID);
            }
        }

        internal TextRowCollection(ITextStoreInt textStore, BinaryReader binaryReader)
        {
            int intIndex = 0;
            int intRows;

            _textStore = textStore;
            _riIndex = new WelmeLio.Core.Collections.IDCollection.IDIndex64<TRow>(_lstRows);

            // The layout is an Int32 row count followed by that many rows, each read by the
            // store's factory, as written by WriteBinary.
            intRows = binaryReader.ReadInt32();
            for(; intIndex < intRows; intIndex++)
            {
                var row = _textStore.FactoryText.CreateRow(_textStore as ITextStore, binaryReader) as TRow;
                row._Owner = _textStore;
                _lstRows.Add(row);
                _riIndex.Add(row, intIndex);
                _textStore.IDFactory.SyncRowID(row.ID);
            }
        }

        public void WriteBinary(BinaryWriter binaryWriter)
        {
            // Writes the count before the rows so the reading constructor knows how many to read.
            binaryWriter.Write(_lstRows.Count);
            foreach(var row in _lstRows)
            {
                row.WriteBinary(binaryWriter);
            }
        }

        public int Count
        {
            get
            {
                return _lstRows.Count;
            }
        }

        public TRow this[int index]
        {
            get
            {
                return _lstRows[index];
            }
        }

        ITextRow ITextRowCollection.this[int index]
        {
            get
            {
                return _lstRows[index];
            }
        }

        IEnumerator<ITextRow> IEnumerable<ITextRow>.GetEnumerator()
        {
            // These return the list's own enumerator, so adding or removing rows while enumerating
            // makes List throw InvalidOperationException.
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

        /// <summary>
        /// The owner is set before the list changes, so a row owned by another store throws and
        /// leaves the collection untouched; the returned position is the old count.
        /// </summary>
        public int Add(TRow value)
        {
            int intIndex = _lstRows.Count;
            value._Owner = _textStore;
            _lstRows.Add(value);
            _riIndex.Add(value, intIndex);
            return intIndex;
        }

        public int Insert(int index, TRow value)
        {
            // Out-of-range positions are clamped rather than rejected: with 3 rows, -5 becomes 0
            // and 10 becomes 3 (append).
            index = _CleanIndex(index);
            value._Owner = _textStore;
            _lstRows.Insert(index, value);
            _riIndex.Add(value, index);
            return index;
        }

        /// <summary>
        /// The position comes from the ID index, and -1 means the row is not here, which throws.
        /// For a found row, the steps are to detach the owner, drop the row's cells for all
        /// columns, and then remove it from the index and the list.
        /// </summary>
        public void Remove(TRow rowRemove)
        {
            int intIndex = _riIndex.GetIndex(rowRemove);
            if(intIndex != -1)
            {
                rowRemove._Owner = null;
                _textStore.Cells.Remove(_textStore.Columns, rowRemove);
                _riIndex.Remove(rowRemove);
                _lstRows.RemoveAt(intIndex);
            }
            else
            {
                throw new IndexOutOfRangeException("Remove row: '" + rowRemove.ID + "' not found.");
            }
        }

        public void RemoveAt(int index)
        {
            // The list indexer rejects an invalid position before any state changes.
            var rowEach = _lstRows[index];
            rowEach._Owner = null;
            _riIndex.Remove(rowEach);
            _textStore.Cells.Remove(_textStore.Columns, rowEach);
            _lstRows.RemoveAt(index);
        }

        /// <summary>
        /// Every row is detached first. The whole cell collection of the store is then cleared, and
        /// the index is rebuilt from the now empty list.
        /// </summary>
        public void Clear()
        {
            for(int intIndex = 0; intIndex < _lstRows.Count; intIndex++)
            {
                _lstRows[intIndex]._Owner = null;
            }
            _textStore.Cells.Clear();
            _lstRows.Clear();
            _riIndex.Rebuild();
        }

        public bool Contains(TRow row)
        {
            return _riIndex.Contains(row);
        }

        /// <summary>
        /// True for 0 through Count - 1; false for any index when the collection is empty.
        /// </summary>
        public bool IsValidIndex(int intIndex)
        {
            return intIndex >= 0 && intIndex < _lstRows.Count;
        }

        public int GetIndex(TRow value)
        {
            return _riIndex.GetIndex(value);
        }

        /// <summary>
        /// Both lookups go through the ID index rather than scanning the list.
        /// </summary>
        public int FindIDIndex(UInt64 rowID)
        {
            return _riIndex.GetIndexByID(rowID);
        }

        public TRow FindID(UInt64 rowID)
        {
            return _riIndex[rowID];
        }

        ITextRow ITextRowCollection.FindID(ulong rowID)
        {
            return _riIndex[rowID];
        }

        /// <summary>
        /// Sorts this list into the order given by idrcSource through IDIndexComparer64. The index
        /// is then rebuilt because every position may have moved.
        /// </summary>
        internal void AlignOrder(IIdenifiableCollection<UInt64, TRow> idrcSource)
        {
            WelmeLio.Core.Collections.IDCollection.IDIndexComparer64<TRow> idrc = new WelmeLio.Core.Collections.IDCollection.IDIndexComparer64<TRow>(idrcSource);

            _lstRows.Sort(idrc);
            _riIndex.Rebuild();
        }

        /// <summary>
        /// Appends the source rows in their order and re-owns each row. The owner is cleared before
        /// it is set to this store, because the _Owner setter throws when moving between two
        /// stores. The source is then emptied and its index rebuilt. Cells are not moved here.
        /// </summary>
        internal void MoveFrom(TextRowCollection<TColumn, TRow> rcSource)
        {
            int intIndex = 0;
            int intAdd;
            TRow row;

            for(; intIndex < rcSource._lstRows.Count; intIndex++)
            {
                row = rcSource[intIndex];
                row._Owner = null;
                intAdd = _lstRows.Count;
                _lstRows.Add(row);
                row._Owner = _textStore;
                _riIndex.Add(row, intAdd);
            }

            rcSource._lstRows.Clear();
            rcSource._riIndex.Rebuild();
        }

        /// <summary>
        /// Clamps into 0 through Count, so Count itself stays valid as an insert-at-end position.
        /// </summary>
        int _CleanIndex(int intIndex)
        {
            intIndex = Math.Max(0, intIndex);
            intIndex = Math.Min(_lstRows.Count, intIndex);

            return intIndex;
        }
    }

    /// <summary>
    /// Owns columns, rows, cells, the entity factory and a per-store ID factory, and exposes typed
    /// members alongside explicit ITextStore, ITextStoreInt and IStoreInt members that return the
    /// same objects.
    /// </summary>
    public class TextStore<TColumn, TRow> : ITextStore, IEnumerable<ITextRow>, IEnumerable, ITextStoreInt, IStoreInt
        where TColumn : DataColumn
        where TRow : TextRow<TColumn>
    {
        readonly ITextEntityFactory _entityFactory;
        readonly DataColumnCollection<TColumn> _ccColumns;
        readonly TextRowCollection<TColumn, TRow> _rcRows;
        readonly TextCellCollection<TColumn, TRow> _ccCells;
        /// <summary>
        /// Each store has its own IDFactory, so row IDs are unique only within one store.
        /// </summary>
        readonly IDFactory _idFactory = new IDFactory();

        public TextStore(ITextEntityFactory stringFactory)
            : this(0, stringFactory)
        {
        }

        public TextStore(int intColumnCount, ITextEntityFactory stringFactory)
        {
            _entityFactory = stringFactory;
            _ccColumns = new DataColumnCollection<TColumn>(this, intColumnCount);
            _rcRows = new TextRowCollection<TColumn, TRow>(this);
            _ccCells = new TextCellCollection<TColumn, TRow>();
        }
        /// <summary>
        /// Copies the column definitions but starts with no rows and no cells; SchemaClone uses
        /// this.
        /// </summary>
        public TextStore(DataColumnCollection<TColumn> ccCopy, ITextEntityFactory stringFactory)
        {
            _entityFactory = stringFactory;
            _ccColumns = new DataColumnCollection<TColumn>(this, ccCopy);
            _rcRows = new TextRowCollection<TColumn, TRow>(this);
            _ccCells = new TextCellCollection<TColumn, TRow>();
        }

        /// <summary>
        /// Deep copy in dependency order: columns, then rows rebuilt through the factory with their
        /// IDs kept, then a copy of the source cell collection.
        /// </summary>
        TextStore(TextStore<TColumn, TRow> tblCopy)
        {
            _entityFactory = tblCopy._entityFactory;
            _ccColumns = new DataColumnCollection<TColumn>(this, tblCopy._ccColumns);
            _rcRows = new TextRowCollection<TColumn, TRow>(this, tblCopy._rcRows);
            _ccCells = new TextCellCollection<TColumn, TRow>(tblCopy._ccCells);
        }

        /// <summary>
        /// Reads columns, rows and cells in the order WriteBinary writes them; changing either side
        /// alone breaks the stream.
        /// </summary>
        protected internal TextStore(BinaryReader binaryReader, ITextEntityFactory stringFactory)
        {
            _entityFactory = stringFactory;
            _ccColumns = new DataColumnCollection<TColumn>(this, binaryReader);
            _rcRows = new TextRowCollection<TColumn, TRow>(this, binaryReader);
            _ccCells = new TextCellCollection<TColumn, TRow>(binaryReader);
        }

        public void WriteBinary(BinaryWriter binaryWriter)
        {
            _ccColumns.WriteBinary(binaryWriter);
            _rcRows.WriteBinary(binaryWriter);
            _ccCells.WriteBinary(binaryWriter);
        }

        public DataColumnCollection<TColumn> Columns
        {
            get
            {
                return _ccColumns;
            }
        }

        public TextRowCollection<TColumn, TRow> Rows
        {
            get
            {
                return _rcRows;
            }
        }

        internal TextCellCollection<TColumn, TRow> Cells
        {
            get
            {
                return _ccCells;
            }
        }

        IDataColumnCollection ITextStore.Columns
        {
            get
            {
                return _ccColumns;
            }
        }

        ITextRowCollection ITextStore.Rows
        {
            get
            {
                return _rcRows;
            }
        }

        IDFactory IStoreInt.IDFactory
        {
            get
            {
                return _idFactory;
            }
        }

        IEntityFactory IStoreInt.Factory
        {
            get
            {
                return _entityFactory;
            }
        }

        ITextEntityFactory ITextStoreInt.FactoryText
        {
            get
            {
                return _entityFactory;
            }
        }

        IDataColumnCollection ITextStoreInt.Columns
        {
            get
            {
                return _ccColumns;
            }
        }

        ITextRowCollection ITextStoreInt.Rows
        {
            get
            {
                return _rcRows;
            }
        }

        ITextCellCollection ITextStoreInt.Cells
        {
            get
            {
                return _ccCells;
            }
        }

        public int CellsUsed
        {
            get
            {
                return _ccCells.Count;
            }
        }

        /// <summary>
        /// Both numbers are positions, nRow in Rows and nColumn in Columns.
        /// </summary>
        public string this[int nRow, int nColumn]
        {
            get
            {
                return _ccCells[_ccColumns[nColumn], _rcRows[nRow]];
            }
            set
            {
                _ccCells[_ccColumns[nColumn], _rcRows[nRow]] = value;
            }
        }

        public string this[int nRow, TColumn column]
        {
            get
            {
                return _ccCells[column, _rcRows[nRow]];
            }
            set
            {
                _ccCells[column, _rcRows[nRow]] = value;
            }
        }

        /// <summary>
        /// A column that is not a TColumn is passed on to the cell collection as null.
        /// </summary>
        public string this[int nRow, IColumnEx column]
        {
            get
            {
                return _ccCells[column as TColumn, _rcRows[nRow]];
            }
            set
            {
                _ccCells[column as TColumn, _rcRows[nRow]] = value;
            }
        }

        public string this[TRow row, TColumn column]
        {
            get
            {
                return _ccCells[column, row];
            }
            set
            {
                _ccCells[column, row] = value;
            }
        }

        /// <summary>
        /// Row and column are narrowed with as, so objects of other types reach the cell collection
        /// as null.
        /// </summary>
        public string this[ITextRow row, IColumnEx column]
        {
            get
            {
                return _ccCells[column as TColumn, row as TRow];
            }
            set
            {
                _ccCells[column as TColumn, row as TRow] = value;
            }
        }

        #region IEnumerable Members
        public IEnumerator<ITextRow> GetEnumerator()
        {
            return _rcRows.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _rcRows.GetEnumerator();
        }
        #endregion

        /// <summary>
        /// The value is stored keyed by the source row and column objects. Membership is then
        /// checked for those same objects, and when one is absent the factory makes a copy that is
        /// added to Rows or Columns.
        /// </summary>
        public void AddCell(TextStore<TColumn, TRow> rsFrom, int nRow, TColumn colSource)
        {
            TRow row = rsFrom.Rows[nRow];

            _ccCells[colSource, row] = rsFrom[row, colSource];

            if(!_rcRows.Contains(row))
            {
                TRow rowNew = _entityFactory.CreateRow(this, row) as TRow;
                _rcRows.Add(rowNew);
            }

            if(!_ccColumns.Contains(colSource))
            {
                TColumn colNew = _entityFactory.CreateColumn(_ccColumns, colSource) as TColumn;
                _ccColumns.Add(colNew);
            }
        }

        public void Clear()
        {
            // Rows are cleared first, which also clears every cell, and then the columns.
            _rcRows.Clear();
            _ccColumns.Clear();
        }

        public void Empty()
        {
            // Unlike Clear, keeps the columns and drops only rows and cells.
            _rcRows.Clear();
        }

        public bool IsEmpty()
        {
            // True only when cells, rows and columns are all empty; a schema with no rows is not
            // empty.
            return _ccCells.Count == 0 && _rcRows.Count == 0 && _ccColumns.Count == 0;
        }

        public TextStore<TColumn, TRow> Clone()
        {
            return new TextStore<TColumn, TRow>(this);
        }

        public TextStore<TColumn, TRow> SchemaClone()
        {
            return new TextStore<TColumn, TRow>(_ccColumns, _entityFactory);
        }

        public DataColumnCollection<TColumn> CopyColumns()
        {
            // Builds a standalone column collection through the entity factory rather than with a
            // store as owner.
            return new DataColumnCollection<TColumn>(_entityFactory, _ccColumns);
        }

        internal void TransferDataFrom(TextStore<TColumn, TRow> tblSource)
        {
            // Columns are synced before cells and rows are moved, so the moved data finds its
            // columns. Rows.MoveFrom then re-owns the source rows to this store and empties the
            // source collection.
            _ccColumns.AddShadowSync(tblSource._ccColumns);
            _ccCells.MoveFrom(tblSource._ccCells);
            _rcRows.MoveFrom(tblSource._rcRows);
        }

        ITextRow ITextStore.CreateRow()
        {
            return this.CreateRow();
        }

        /// <summary>
        /// The factory makes the row for this store; Rows.Add is not called here.
        /// </summary>
        public TRow CreateRow()
        {
            return _entityFactory.CreateRow(this) as TRow;
        }

        public TRow CreateRow(TRow rowDuplicate, bool copyData)
        {
            TRow row = _entityFactory.CreateRow(this, rowDuplicate) as TRow;

            // When copyData is set, every column's value of rowDuplicate is duplicated into the
            // new row; otherwise the new row starts without values.
            if(copyData)
            {
                _ccCells.DuplicateRow(_ccColumns, rowDuplicate, row);
            }

            return row;
        }
    }
}
