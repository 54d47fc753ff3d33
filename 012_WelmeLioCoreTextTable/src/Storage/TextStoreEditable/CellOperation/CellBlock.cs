using System;
using System.IO;
using System.Linq;

using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.TextTable.Storage.Shared;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Serialisation;

namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation
{
    /// <summary>
    /// A cell block for storing text in a grid
    /// </summary>
    [Serializable]
    public sealed class CellBlock : IDisposable, ICellStore, ICellSource
    {
        #region Enumerations

        /// <summary>
        /// The CellBlock Shape
        /// </summary>
        [Flags]
        public enum Shape
        {
            /// <summary>
            /// An empty container
            /// </summary>
            None = 0x00,

            /// <summary>
            /// A single cell
            /// </summary>
            Single = 0x01,

            /// <summary>
            /// A block of cells
            /// </summary>
            Block = 0x02,

            /// <summary>
            /// The entire cell store
            /// </summary>
            All = 0x04,

            /// <summary>
            /// A group of rows
            /// </summary>
            Rows = 0x1000,

            /// <summary>
            /// A group of columns
            /// </summary>
            Columns = 0x2000
        }

        #endregion Enumerations

        #region Private Fields

        [NonSerialized] private bool _bDisposed;

        private Shape _cbsBlockShape;
        private ColumnCollection _ccColumns;
        private RowCollection _rcRows;
        private CellCollection _ccCells;

        private IDFactory _idFactory = new IDFactory();

        #endregion Private Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CellBlock"/> class.
        /// </summary>
        public CellBlock()
        {
            _ccColumns = new ColumnCollection(this);
            _rcRows = new RowCollection(this);
            _ccCells = new CellCollection();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CellBlock"/> class.
        /// </summary>
        /// <param name="ccCopy">The columns to copy.</param>
        public CellBlock(ColumnCollection ccCopy)
        {
            _rcRows = new RowCollection(this);
            _ccColumns = new ColumnCollection(this, ccCopy);
            _ccCells = new CellCollection();
        }

        /// <summary>
        /// Private copy constructor used by Clone; it copies columns, rows, cells and the shape, and
        /// gives the copy a fresh ID factory.
        /// </summary>
        private CellBlock(CellBlock tblCopy)
        {
            _ccColumns = new ColumnCollection(this, tblCopy.Columns);
            _rcRows = new RowCollection(this, tblCopy.Rows);
            _ccCells = new CellCollection(tblCopy.Cells);
            _cbsBlockShape = tblCopy._cbsBlockShape;
        }

        /// <summary>
        /// Initializes this instance from a binary reader.
        /// </summary>
        /// <param name="binaryReader">The binary reader.</param>
        /// <param name="bNewIDs">if set to <c>true</c> new IDs are assigned.</param>
        public CellBlock(BinaryReader binaryReader, bool bNewIDs)
        {
            IIDMap idMap;

            // With new IDs, the map starts numbering from this block's own ID factory, so loaded
            // columns and rows get IDs that do not clash with ones it has already issued;
            // otherwise the transparent map keeps the IDs from the file.
            if (bNewIDs)
            {
                idMap = new IDMap(_idFactory.NextColumnID, _idFactory.NextRowID);
            }
            else
            {
                idMap = new IDMapTransparent();
            }

            // The shape is read before the collections because ToFile writes it first; columns,
            // rows and cells must then be read in the same order they were written.
            _cbsBlockShape = (Shape)binaryReader.ReadInt32();

            _ccColumns = new ColumnCollection(this, binaryReader, idMap);
            _rcRows = new RowCollection(this, binaryReader, idMap);
            _ccCells = new CellCollection(binaryReader, idMap);
        }

        #endregion Constructors

        #region Dispose 

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only managed references are dropped, so the finaliser path does nothing but mark the
        /// block disposed. Calling Dispose more than once has no further effect.
        /// </summary>
        private void Dispose(bool bDisposing)
        {
            if (!_bDisposed)
            {
                if (bDisposing)
                {
                    // dispose managed resources
                    _ccColumns = null;
                    _rcRows = null;
                    _ccCells = null;
                }
            }

            _bDisposed = true;
        }

        private bool _Disposed
        {
            get { return _bDisposed; }
        }

        private void _CheckDisposed()
        {
            if (_bDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }
        }

        /// <summary>
        /// Finalises an instance of the <see cref="CellBlock"/> class.
        /// </summary>
        ~CellBlock()
        {
            Dispose(false);
        }
        #endregion Dispose

        #region Deserilization Callback

        /// <summary>
        /// After binary-formatter deserialisation the row and column collections must be pointed
        /// back at this instance as their owner.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            _rcRows.UpdateOwner(this);
            _ccColumns.UpdateOwner(this);
        }

        #endregion Deserilization Callback 

        #region Properties

        /// <summary>
        /// Gets the shape of the CellBlock.
        /// </summary>
        /// <value>
        /// The block shape.
        /// </value>
        public Shape BlockShape
        {
            // Only the Single and Block bits are returned; All, Rows and Columns are masked out
            // and must be tested with IsAll, IsRows and IsColumns.
            get { return (_cbsBlockShape & (Shape.Single | Shape.Block)); }
        }

        /// <summary>
        /// Is single the specified CellBlock.
        /// </summary>
        /// <returns>
        ///   If the block is a single cell is true, otherwise false.
        /// </returns>
        public bool IsSingle()
        {
            return ((_cbsBlockShape & Shape.Single) != 0);
        }

        /// <summary>
        /// Is all the cell store
        /// </summary>
        /// <returns>
        ///   If the block is the entire cell store true, otherwise false.
        /// </returns>
        public bool IsAll()
        {
            return ((_cbsBlockShape & Shape.All) != 0);
        }


        /// <summary>
        /// Is block.
        /// </summary>
        /// <returns>
        ///   if it is a group of cells true, otherwise false.
        /// </returns>
        public bool IsBlock()
        {
            return ((_cbsBlockShape & Shape.Block) != 0);
        }

        /// <summary>
        /// A group of rows.
        /// </summary>
        /// <returns>
        ///   if it is a group of rows true, otherwise false.
        /// </returns>
        public bool IsRows()
        {
            return ((_cbsBlockShape & Shape.Rows) != 0);
        }

        /// <summary>
        /// A group of colums.
        /// </summary>
        /// <returns>
        ///   if it is a group of columns true, otherwise false.
        /// </returns>
        public bool IsColumns()
        {
            return ((_cbsBlockShape & Shape.Columns) != 0);
        }

        /// <summary>
        /// Gets the number of cells.
        /// </summary>
        /// <value>
        /// The number of cells.
        /// </value>
        public int CellCount
        {
            // Unlike the other accessors this does not check for disposal, so after Dispose it
            // fails on the null collection instead of throwing ObjectDisposedException.
            get { return _ccCells.Count; }
        }

        /// <summary>
        /// Gets the ID factory.
        /// </summary>
        /// <value>
        /// The ID factory.
        /// </value>
        public IDFactory IDFactory
        {
            get { return _idFactory; }
        }

        /// <summary>
        /// Provides access to columns
        /// </summary>
        public ColumnCollection Columns
        {
            get
            {
                _CheckDisposed();
                return _ccColumns;
            }
        }

        IColumnCollection ICellSource.Columns
        {
            get
            {
                _CheckDisposed();
                return _ccColumns;
            }
        }

        /// <summary>
        /// Provides access to rows
        /// </summary>
        public RowCollection Rows
        {
            get
            {
                _CheckDisposed();
                return _rcRows;
            }
        }

        IRowCollection ICellSource.Rows
        {
            get
            {
                _CheckDisposed();
                return _rcRows;
            }
        }

        internal CellCollection Cells
        {
            get
            {
                _CheckDisposed();
                return _ccCells;
            }
        }

        CellCollection ICellStore.Cells
        {
            get { return Cells; }
        }

        /// <summary>
        /// A single cell value
        /// </summary>
        /// <param name="nRow">The row.</param>
        /// <param name="nColumn">The column.</param>
        /// <returns></returns>
        public string this[int nRow, int nColumn]
        {
            get
            {
                _CheckDisposed();
                // The row and column indexes are first resolved to objects in this block, so the
                // indexes are positions within this block rather than in the source table.
                return _ccCells[_ccColumns[nColumn], _rcRows[nRow]];
            }

            set
            {
                _CheckDisposed();
                _ccCells[_ccColumns[nColumn], _rcRows[nRow]] = value;
            }
        }

        /// <summary>
        /// The value of a single cell
        /// </summary>
        /// <param name="nRow">The row index</param>
        /// <param name="column">The column.</param>
        /// <returns></returns>
        public string this[int nRow, Column column]
        {
            get
            {
                _CheckDisposed();
                return _ccCells[column, _rcRows[nRow]];
            }

            set
            {
                _CheckDisposed();
                _ccCells[column, _rcRows[nRow]] = value;
            }
        }

        /// <summary>
        /// The value of a single cell
        /// </summary>
        /// <param name="row">The row.</param>
        /// <param name="column">The column.</param>
        /// <returns></returns>
        public string this[IRowEx row, IColumnEx column]
        {
            get
            {
                _CheckDisposed();
                return _ccCells[column, row];
            }

            set
            {
                _CheckDisposed();
                _ccCells[column, row] = value;
            }
        }

        #endregion Properties

        #region Public methods

        /// <summary>
        /// Used by high speed operations that load data from a source, which will bypass certain checks.
        /// </summary>
        public void BeginLoad()
        {
            // BeginLoad and EndLoad must be paired; until EndLoad runs, the cells stay in loading
            // mode and the columns stay in edit mode.
            _ccCells.Loading = true;

            _ccColumns.BeginEdit();
        }

        /// <summary>
        /// Used by high speed operations that load data from a source, which will bypass certain checks.
        /// </summary>
        public void EndLoad()
        {
            _ccCells.Loading = false;

            _ccColumns.EndEdit();
        }

        /// <summary>
        /// Copies a cell from a source to this CellBlock.
        /// </summary>
        /// <param name="rsFrom">The source.</param>
        /// <param name="nRow">The row to copy.</param>
        /// <param name="colSource">The source col.</param>
        public void AddCell(ICellSource rsFrom, int nRow, Column colSource)
        {
            // The cell is keyed by the source column and row objects, and a row or column is added
            // only the first time it is seen, so copying many cells from one row adds that row
            // once.
            Row rowSource = rsFrom.Rows[nRow];

            _ccCells[colSource, rowSource] = rsFrom[rowSource, colSource];

            if (!_rcRows.Contains(rowSource))
            {
                // The new Row is built from the source row and owned by this block.
                _rcRows.Add(new Row(this, rowSource));
            }

            if (!_ccColumns.Contains(colSource))
            {
                // The column is copied rather than shared with the source.
                _ccColumns.AddCopy(colSource);
            }
        }

        /// <summary>
        /// Aligns as much as possible the contents to a source store’s alignment.
        /// </summary>
        /// <param name="rsFrom">The source store.</param>
        public void AlignContent(ICellSource rsFrom)
        {
            // Columns are reordered only when the source column collection is identifiable by uint
            // ID; rows are always aligned.
            var collFrom = rsFrom.Columns as IIdenifiableCollection<uint, Column>;

            if (collFrom != null)
            {
                _ccColumns.AlignOrder(collFrom);
            }

            _rcRows.AlignOrder(rsFrom.Rows);
        }

        /// <summary>
        /// Resets this instance to an empty block.
        /// </summary>
        public void Clear()
        {
            _ccCells.Clear();
            _rcRows.Clear();
            _ccColumns.Clear();

            _cbsBlockShape = Shape.None;
        }

        /// <summary>
        /// Saves this instance to a file.
        /// </summary>
        /// <param name="strFileName">File to save to.</param>
        /// <param name="cellBlock">The cell block.</param>
        public static void ToFile(string strFileName, CellBlock cellBlock)
        {
            // Create truncates an existing file, so no bytes from an earlier, longer save remain.
            using (FileStream fileStream = new FileStream(
                strFileName, FileMode.Create, FileAccess.Write, FileShare.Read,
                32 * 1024, FileOptions.SequentialScan))
            {
                BinaryWriter binaryWriter = new BinaryWriter(fileStream);

                // The file layout is a 32-bit shape followed by the columns, rows and cells; the
                // constructor that takes a BinaryReader reads them back in this order.
                binaryWriter.Write((Int32)cellBlock._cbsBlockShape);

                cellBlock.Columns.WriteBinary(binaryWriter);
                cellBlock.Rows.WriteBinary(binaryWriter);
                cellBlock.Cells.WriteBinary(binaryWriter);
            }
        }

        /// <summary>
        /// Loads a cell block from a file.
        /// </summary>
        /// <param name="strFileName">File to load from.</param>
        /// <param name="bNewIDs">if set to <c>true</c> new IDs are assigned.</param>
        public static CellBlock FromFile(string strFileName, bool bNewIDs)
        {
            using (FileStream fileStream = new FileStream(
                strFileName, FileMode.Open, FileAccess.Read, FileShare.Read,
                32 * 1024, FileOptions.SequentialScan))
            {
                // The block is fully read inside the using, before the stream is closed.
                return new CellBlock(new BinaryReader(fileStream), bNewIDs);
            }
        }

        /// <summary>
        /// Creates a clone of this instance.
        /// </summary>
        /// <returns></returns>
        public CellBlock Clone()
        {
            return new CellBlock(this);
        }

        /// <summary>
        /// Creates the first row necessary for row enumeration
        /// </summary>
        /// <returns></returns>
        public Row CreateRow()
        {
            _CheckDisposed();
            return new Row(this);
        }
        #endregion Public methods

        #region Internal methods 

        /// <summary>
        /// Gets an array of values for a specified row.
        /// </summary>
        /// <param name="nRow">The row.</param>
        /// <returns>An array</returns>
        public string[] GetRowData(int nRow)
        {
            _CheckDisposed();

            // The array has one slot per column in this block, so for a block holding columns 3 to
            // 5 of a table, the array has 3 slots.
            string[] arrRet = new string[_ccColumns.Count];

            _rcRows[nRow].GetValues(arrRet);

            return arrRet;
        }

        /// <summary>
        /// Updates the shape.
        /// </summary>
        /// <param name="shpNew">The new shape.</param>
        public void UpdateShape(Shape shpNew)
        {
            _cbsBlockShape = shpNew;
        }

        /// <summary>
        /// Updates the shape from cells.
        /// </summary>
        public void UpdateShapeFromCells()
        {
            // This sets only Single or Block, clearing any All, Rows or Columns flags; for example
            // five cells give Block.
            switch (_ccCells.Count)
            {
                case 0:
                    _cbsBlockShape = Shape.None;
                    break;

                case 1:
                    _cbsBlockShape = Shape.Single;
                    break;

                default:
                    _cbsBlockShape = Shape.Block;
                    break;
            }
        }
        #endregion Internal methods 
    }
}
