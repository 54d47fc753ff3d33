using System.Collections;
using System.Collections.Generic;
using System.IO;
using WelmeLio.Core.TextTable.Storage.Shared;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;
using WelmeLio.Core.TextTable.Storage.Shared.Storage;
using WelmeLio.Core.TextTable.Storage.TextStore.Interface;
using WelmeLio.Core.TextTable.Storage.TextStore.Interface.Internal;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;

namespace WelmeLio.Core.TextTable.Storage.TextStore.Storage
{
    /// <summary>
    /// Holds columns, rows and cells with no editing layer over them, so cell writes go straight to
    /// the cell collection.
    /// </summary>
    public class TextStoreHeadless<TColumn, TRow> : ITextStore, ITextStoreInt, IStoreInt
        where TColumn : DataColumn, IDataColumn
        where TRow : TextRow<TColumn>
    {
        private readonly ITextEntityFactory                   _stringFactory;
        private readonly DataColumnCollection<TColumn>        _ccColumns;
        private readonly TextRowCollection<TColumn, TRow>     _rcRows;
        private readonly TextCellCollection<TColumn, TRow>    _ccCells;
        private readonly IDFactory                            _idFactory = new IDFactory();

        #region Construction

        public TextStoreHeadless(DataColumnCollection<TColumn> dataColumns, ITextEntityFactory stringFactory)
        {
            // The column collection is shared with the caller, not copied, so changes to it are
            // seen by both.
            _stringFactory = stringFactory;
            _ccColumns     = dataColumns;
            _rcRows        = new TextRowCollection<TColumn, TRow>(this);
            _ccCells       = new TextCellCollection<TColumn, TRow>();
        }

        private TextStoreHeadless(TextStoreHeadless<TColumn, TRow> tblCopy)
        {
            _stringFactory = tblCopy._stringFactory;
            _ccColumns     = tblCopy._ccColumns;
            // Rows and cells are copied into fresh collections, while columns and the factory stay
            // shared with the source.
            _rcRows        = new TextRowCollection<TColumn, TRow>(this, tblCopy._rcRows);
            _ccCells       = new TextCellCollection<TColumn, TRow>(tblCopy._ccCells);
        }

        protected internal TextStoreHeadless(BinaryReader binaryReader, DataColumnCollection<TColumn> dataColumns, ITextEntityFactory stringFactory)
        {
            // currently required assumption: row-id and col-id are populated
            // with the data column-record first, then the cells.
            _stringFactory = stringFactory;
            _ccColumns     = dataColumns;
            // Rows must be read before cells, in the same order WriteBinary writes them, or the
            // cell data is read at the wrong offset.
            _rcRows        = new TextRowCollection<TColumn, TRow>(this, binaryReader);
            _ccCells       = new TextCellCollection<TColumn, TRow>(binaryReader);
        }

        public void WriteBinary(BinaryWriter binaryWriter)
        {
            // currently required assumption: row-id and col-id are populated
            // with the data column-record first, then the cells.
            _rcRows.WriteBinary(binaryWriter);
            // Cells come after rows in the stream, and the reading constructor depends on this
            // order.
            _ccCells.WriteBinary(binaryWriter);
        }

        #endregion

        #region Properties

        // semantic index <--> value objects
        public DataColumnCollection<TColumn> Columns => _ccColumns;

        // semantic index <--> row-id
        public TextRowCollection<TColumn, TRow> Rows => _rcRows;

        // CellKey <--> value strings
        internal TextCellCollection<TColumn, TRow> Cells => _ccCells;

        IDataColumnCollection  ITextStore.Columns => _ccColumns;
        ITextRowCollection     ITextStore.Rows    => _rcRows;

        // id maintenance methods
        IDFactory IStoreInt.IDFactory => _idFactory;

        // creation of associated entity values
        IEntityFactory IStoreInt.Factory => _stringFactory;

        // internal access (not really internal)

        ITextEntityFactory ITextStoreInt.FactoryText => _stringFactory;


        // internal access (not really internal)
        IDataColumnCollection ITextStoreInt.Columns  => _ccColumns;
        ITextRowCollection    ITextStoreInt.Rows     => _rcRows;
        ITextCellCollection   ITextStoreInt.Cells    => _ccCells;

        #endregion

        #region Usage Status

        public int CellsUsed => _ccCells.Count;

        #endregion

        #region Access

        /// <summary>
        /// Both indexes are positions, turned into a column and a row before the cell is looked up.
        /// </summary>
        public string this[int nRow, int nColumn]
        {
            // convenience index accessors, elementary element access
            // as *editable* versions of this routines would be expensive at the
            // scope that a headless store would be constructed, consider using
            // Cell objects if repeated write access to cells is required.
            get { return _ccCells[_ccColumns[nColumn], _rcRows[nRow]]; }
            set { _ccCells[_ccColumns[nColumn], _rcRows[nRow]] = value; }
        }

        public string this[int nRow, TColumn column]
        {
            // convenience index accessors, elementary element access
            // as *editable* versions of this routines would be expensive at the
            // scope that a headless store would be constructed, consider using
            // Cell objects if repeated write access to cells is required.
            get { return _ccCells[column, _rcRows[nRow]]; }
            set { _ccCells[column, _rcRows[nRow]] = value; }
        }

        public string this[int nRow, IColumnEx column]
        {
            // convenience index accessors, elementary element access
            // as *editable* versions of this routines would be expensive at the
            // scope that a headless store would be constructed, consider using
            // Cell objects if repeated write access to cells is required.
            get { return _ccCells[column as TColumn, _rcRows[nRow]]; }
            set { _ccCells[column as TColumn, _rcRows[nRow]] = value; }
        }

        public string this[TRow row, TColumn column]
        {
            get { return _ccCells[column, row]; }
            set { _ccCells[column, row] = value; }
        }

        public string this[ITextRow row, IColumnEx column]
        {
            // Either argument becomes null after the cast when it is not of the store's own type.
            get { return _ccCells[column as TColumn, row as TRow]; }
            set { _ccCells[column as TColumn, row as TRow] = value; }
        }


        #endregion

        #region Enumeration

        public IEnumerator<ITextRow> GetEnumerator()
        {
            return _rcRows.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _rcRows.GetEnumerator();
        }

        #endregion

        #region Emptying

        /// <summary>
        /// Only the rows are cleared here, so CellsUsed can stay above zero afterwards.
        /// </summary>
        public void Clear()
        {
            _rcRows.Clear();
        }

        public void Empty()
        {
            // legacy support until prime dependents have been updated
            _rcRows.Clear();
        }

        /// <summary>
        /// True only when both cells and rows are empty, so leftover cells after Clear keep this
        /// false.
        /// </summary>
        public bool IsEmpty()
        {
            return _ccCells.Count == 0 && _rcRows.Count == 0;
        }

        #endregion

        #region Cloning

        public TextStoreHeadless<TColumn, TRow> Clone()
        {
            return new TextStoreHeadless<TColumn, TRow>(this);
        }

        /// <summary>
        /// Gives a new store over the same columns and factory, with no rows or cells.
        /// </summary>
        public TextStore<TColumn, TRow> SchemaClone()
        {
            return new TextStore<TColumn, TRow>(_ccColumns, _stringFactory);
        }

        public DataColumnCollection<TColumn> CopyColumns()
        {
            return new DataColumnCollection<TColumn>(_stringFactory, _ccColumns);
        }

        /// <summary>
        /// Cells move before rows, and the source gives up its data.
        /// </summary>
        internal void TransferDataFrom(TextStoreHeadless<TColumn, TRow> tblSource)
        {
            _ccCells.MoveFrom(tblSource._ccCells);
            _rcRows.MoveFrom(tblSource._rcRows);
        }

        #endregion

        #region Row Maintenance

        ITextRow ITextStore.CreateRow()
        {
            return CreateRow();
        }

        public TRow CreateRow()
        {
            return _stringFactory.CreateRow(this) as TRow;
        }

        /// <summary>
        /// The new row is based on rowDuplicate, and its cell values are copied only when copyData
        /// is true.
        /// </summary>
        public TRow CreateRow(ITextRow rowDuplicate, bool copyData)
        {
            TRow result = _stringFactory.CreateRow(this, rowDuplicate) as TRow;

            if (copyData)
            {
                _ccCells.DuplicateRow(_ccColumns, rowDuplicate, result);
            }

            return result;
        }

        #endregion
    }
}
