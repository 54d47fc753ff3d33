/*
 * Stores the rows and cell values of a table whose column collection is passed in and kept by
 * reference. Rows and cells live in separate collections, and each cell is looked up by its column
 * and row. The entity factory supplied at construction creates every row. The store exposes that
 * factory, its own ID generator and its collections through the internal IStoreInt and
 * IDataStoreInt views. Binary persistence writes rows and then cells, and the reading constructor
 * consumes them in the same order.
 */
using System.Collections.Generic;
using System.Collections;
using System.IO;
using WelmeLio.Core.TextTable.Storage.DataStore.Interface;
using WelmeLio.Core.TextTable.Storage.DataStore.Interface.Internal;
using WelmeLio.Core.TextTable.Storage.Shared;
using WelmeLio.Core.TextTable.Storage.Shared.Storage;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;

namespace WelmeLio.Core.TextTable.Storage.DataStore.Storage
{
    public class DataStoreHeadless<TColumn, TRow> : IDataStore, IEnumerable<IDataRow>, IDataStoreInt
        where TColumn : DataColumn, new()
        where TRow : DataRow<TColumn>
    {
        #region Fields

        private readonly IDataEntityFactory _objectFactory;
        private readonly DataColumnCollection<TColumn> _ccColumns;
        private readonly DataRowCollection<TColumn, TRow> _rcRows;
        private readonly DataCellCollection<TColumn, TRow> _ccCells;
        /// <summary>
        /// Each store instance gets its own ID source, exposed only through IStoreInt.
        /// </summary>
        private readonly IDFactory _idFactory = new IDFactory();

        #endregion
        #region Constructors (4)

        public DataStoreHeadless(DataColumnCollection<TColumn> dataColumns, IDataEntityFactory objectFactory)
        {
            _objectFactory = objectFactory;
            _ccColumns = dataColumns;
            _rcRows = new DataRowCollection<TColumn, TRow>(this);
            _ccCells = new DataCellCollection<TColumn, TRow>();
        }

        /// <summary>
        /// Used by Clone. The factory and column collection are shared with the source, while new
        /// row and cell collections are built from the source's.
        /// </summary>
        private DataStoreHeadless(DataStoreHeadless<TColumn, TRow> tblCopy)
        {
            _objectFactory = tblCopy._objectFactory;
            _ccColumns = tblCopy._ccColumns;
            _rcRows = new DataRowCollection<TColumn, TRow>(this, tblCopy._rcRows);
            _ccCells = new DataCellCollection<TColumn, TRow>(tblCopy._ccCells);
        }

        /// <summary>
        /// The reader must be at data written by WriteBinary. Rows are read before cells, matching
        /// the write order. Columns are not read here and must be supplied by the caller.
        /// </summary>
        protected internal DataStoreHeadless(BinaryReader binaryReader, DataColumnCollection<TColumn> dataColumns, IDataEntityFactory objectFactory)
        {
            _objectFactory = objectFactory;
            _ccColumns = dataColumns;
            _rcRows = new DataRowCollection<TColumn, TRow>(this, binaryReader);
            _ccCells = new DataCellCollection<TColumn, TRow>(binaryReader);
        }
        public void WriteBinary(BinaryWriter binaryWriter)
        {
            _rcRows.WriteBinary(binaryWriter);
            _ccCells.WriteBinary(binaryWriter);
        }
        #endregion
        #region Properties

        public DataColumnCollection<TColumn> Columns
        {
            get { return _ccColumns; }
        }

        public DataRowCollection<TColumn, TRow> Rows
        {
            get
            {
                return _rcRows;
            }
        }

        internal DataCellCollection<TColumn, TRow> Cells
        {
            get { return _ccCells; }
        }

        IDataColumnCollection IDataStore.Columns
        {
            get { return _ccColumns; }
        }

        IDataRowCollection IDataStore.Rows
        {
            get { return _rcRows; }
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
                return _objectFactory;
            }
        }

        IDataEntityFactory IDataStoreInt.FactoryData
        {
            get
            {
                return _objectFactory;
            }
        }

        IDataColumnCollection IDataStoreInt.Columns
        {
            get { return _ccColumns; }
        }

        IDataRowCollection IDataStoreInt.Rows
        {
            get { return _rcRows; }
        }

        IDataCellCollection IDataStoreInt.Cells
        {
            get { return _ccCells; }
        }

        /// <summary>
        /// Reports the size of the cell collection, not rows times columns.
        /// </summary>
        public int CellsUsed
        {
            get
            {
                return _ccCells.Count;
            }
        }

        #endregion
        #region Indexers (3)

        /// <summary>
        /// Looks up the column by position in the column collection and the row by position in the
        /// row collection, then reads or writes the cell keyed by that pair.
        /// </summary>
        public object this[int nRow, int nColumn]
        {
            get { return _ccCells[_ccColumns[nColumn], _rcRows[nRow]]; }
            set { _ccCells[_ccColumns[nColumn], _rcRows[nRow]] = value; }
        }

        public object this[int nRow, TColumn column]
        {
            get { return _ccCells[column, _rcRows[nRow]]; }
            set { _ccCells[column, _rcRows[nRow]] = value; }
        }

        public object this[TRow row, TColumn column]
        {
            get { return _ccCells[column, row]; }
            set { _ccCells[column, row] = value; }
        }

        #endregion
        #region Methods (15)

        public IEnumerator<IDataRow> GetEnumerator()
        {
            return _rcRows.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _rcRows.GetEnumerator();
        }

        public void Clear()
        {
            _rcRows.Clear();
        }

        /// <summary>
        /// Does the same as Clear.
        /// </summary>
        public void Empty()
        {
            _rcRows.Clear();
        }

        /// <summary>
        /// Tests the cell collection as well as the rows.
        /// </summary>
        public bool IsEmpty()
        {
            return _ccCells.Count == 0 && _rcRows.Count == 0;
        }

        public DataStoreHeadless<TColumn, TRow> Clone()
        {
            return new DataStoreHeadless<TColumn, TRow>(this);
        }

        /// <summary>
        /// Passes this store's column collection and factory to a new DataStore; no rows are
        /// passed.
        /// </summary>
        public DataStore<TColumn, TRow> SchemaClone()
        {
            return new DataStore<TColumn, TRow>(_ccColumns, _objectFactory);
        }

        /// <summary>
        /// Builds a separate column collection from the current columns through the factory, unlike
        /// SchemaClone, which passes the existing collection.
        /// </summary>
        public DataColumnCollection<TColumn> CopyColumns()
        {
            return new DataColumnCollection<TColumn>(_objectFactory, _ccColumns);
        }

        /// <summary>
        /// Moves tblSource's cells first, then its rows.
        /// </summary>
        internal void TransferDataFrom(DataStoreHeadless<TColumn, TRow> tblSource)
        {
            _ccCells.MoveFrom(tblSource._ccCells);
            _rcRows.MoveFrom(tblSource._rcRows);
        }

        /// <summary>
        /// The factory's row is cast with as, so a factory that returns a row of another type
        /// yields null rather than an exception.
        /// </summary>
        public TRow CreateRow()
        {
            return _objectFactory.CreateRow(this) as TRow;
        }

        /// <summary>
        /// The factory builds the new row from rowDuplicate. Its cell values are copied, for each
        /// column of this store, only when copyData is true; otherwise the row starts without them.
        /// </summary>
        public TRow CreateRow(IDataRow rowDuplicate, bool copyData)
        {
            TRow rowNew = _objectFactory.CreateRow(this, rowDuplicate) as TRow;

            if (copyData)
            {
                _ccCells.DuplicateRow(_ccColumns, rowDuplicate, rowNew);
            }
            return rowNew;
        }

        #endregion
    }
}
