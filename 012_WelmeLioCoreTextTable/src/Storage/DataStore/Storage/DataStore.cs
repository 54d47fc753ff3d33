using WelmeLio.Core.TextTable.Storage.DataStore.Interface;
using WelmeLio.Core.TextTable.Storage.DataStore.Interface.Internal;
using WelmeLio.Core.TextTable.Storage.Shared;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace WelmeLio.Core.TextTable.Storage.DataStore.Storage
{
	/// <summary>
	/// Generic data store class.
	/// </summary>
	public class DataStore<TColumn, TRow> : IDataStore, IDataStoreInt
		where TColumn : Shared.Storage.DataColumn
		where TRow : DataRow<TColumn>
	{
		#region Variables

		private readonly IDataEntityFactory _objectFactory;
		private readonly Shared.Storage.DataColumnCollection<TColumn> _ccColumns;
		private readonly DataRowCollection<TColumn, TRow> _rcRows;
		private readonly DataCellCollection<TColumn, TRow> _ccCells;

		#endregion Variables

		#region Constructors

		public DataStore(IDataEntityFactory objectFactory)
			: this(0, objectFactory)
		{ }

		/// <summary>
		/// Each store has its own ID factory, so row IDs are unique within one store only.
		/// </summary>
		private readonly IDFactory _idFactory = new IDFactory();

		public DataStore(int intColumnCount, IDataEntityFactory objectFactory)
		{
			_objectFactory = objectFactory;
			// Columns are created before rows and cells because the row and cell collections work
			// against this store's columns.
			_ccColumns = new Shared.Storage.DataColumnCollection<TColumn>(this, intColumnCount);
			_rcRows = new DataRowCollection<TColumn, TRow>(this);
			_ccCells = new DataCellCollection<TColumn, TRow>();
		}

		/// <summary>
		/// This is for a schema copy.
		/// </summary>
		public DataStore(Shared.Storage.DataColumnCollection<TColumn> ccCopy,
				IDataEntityFactory objectFactory)
		{
			_objectFactory = objectFactory;
			_ccColumns = new Shared.Storage.DataColumnCollection<TColumn>(this, ccCopy);
			_rcRows = new DataRowCollection<TColumn, TRow>(this);
			_ccCells = new DataCellCollection<TColumn, TRow>();
		}

		/// <summary>
		/// Clone constructor.
		/// </summary>
		private DataStore(DataStore<TColumn, TRow> tblCopy)
		{
			_objectFactory = tblCopy._objectFactory;
			_ccColumns = new Shared.Storage.DataColumnCollection<TColumn>(this, tblCopy._ccColumns);
			// Rows are cloned with their IDs kept, which lets the copied cells below still line up
			// with them.
			_rcRows = new DataRowCollection<TColumn, TRow>(this, tblCopy._rcRows);
			_ccCells = new DataCellCollection<TColumn, TRow>(tblCopy._ccCells);
		}

		protected internal DataStore(BinaryReader binaryReader, IDataEntityFactory objectFactory)
		{
			_objectFactory = objectFactory;
			// Columns, rows and cells are read in this order, matching WriteBinary.
			_ccColumns = new Shared.Storage.DataColumnCollection<TColumn>(this, binaryReader);
			_rcRows = new DataRowCollection<TColumn, TRow>(this, binaryReader);
			// The ID factory is not restored from the stream; the rows read advance it past their
			// IDs, so new rows after a load get unused IDs.
			_ccCells = new DataCellCollection<TColumn, TRow>(binaryReader);
		}

		public void WriteBinary(BinaryWriter binaryWriter)
		{
			// These need to be in the same order as the constructor
			_ccColumns.WriteBinary(binaryWriter);
			_rcRows.WriteBinary(binaryWriter);
			_ccCells.WriteBinary(binaryWriter);
		}

		#endregion Constructors

		#region Properties

		/// <summary>
		/// Gets the columns.
		/// </summary>
		public Shared.Storage.DataColumnCollection<TColumn> Columns
		{ get { return _ccColumns; } }

		/// <summary>
		/// Gets the rows.
		/// </summary>
		public DataRowCollection<TColumn, TRow> Rows
		{ get { return _rcRows; } }

		/// <summary>
		/// Gets the cells.
		/// </summary>
		internal DataCellCollection<TColumn, TRow> Cells
		{ get { return _ccCells; } }

		IDataColumnCollection IDataStore.Columns
		{ get { return _ccColumns; } }

		IDataRowCollection IDataStore.Rows
		{ get { return _rcRows; } }

		IDFactory IStoreInt.IDFactory
		{ get { return _idFactory; } }

		IEntityFactory IStoreInt.Factory { get { return _objectFactory; } }

		IDataEntityFactory IDataStoreInt.FactoryData { get { return _objectFactory; } }

		IDataColumnCollection IDataStoreInt.Columns { get { return _ccColumns; } }
		IDataRowCollection IDataStoreInt.Rows { get { return _rcRows; } }

		IDataCellCollection IDataStoreInt.Cells { get { return _ccCells; } }

		/// <summary>
		/// The number of cells in use.
		/// </summary>
		public int CellsUsed
		{ get { return _ccCells.Count; } }

		/// <summary>
		/// Gets or sets the value at the specified location.
		/// </summary>
		/// <param name="nRow">Row index.</param>
		/// <param name="nColumn">Column index.</param>
		public object this[int nRow, int nColumn]
		{
			get { return _ccCells[_ccColumns[nColumn], _rcRows[nRow]]; }
			set { _ccCells[_ccColumns[nColumn], _rcRows[nRow]] = value; }
		}

		/// <summary>
		/// Gets or sets the value at the specified location.
		/// </summary>
		/// <param name="nRow">Row index.</param>
		/// <param name="column">Column instance</param>
		public object this[int nRow, TColumn column]
		{
			get { return _ccCells[column, _rcRows[nRow]]; }
			set { _ccCells[column, _rcRows[nRow]] = value; }
		}

		/// <summary>
		/// Gets or sets the value at the specified location.
		/// </summary>
		/// <param name="row">Row instance.</param>
		/// <param name="column">Column instance.</param>
		public object this[TRow row, TColumn column]
		{
			get { return _ccCells[column, row]; }
			set { _ccCells[column, row] = value; }
		}

		#endregion Properties

		#region IEnumerable Implementations

		public IEnumerator<IDataRow> GetEnumerator()
		{
			return _rcRows.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _rcRows.GetEnumerator();
		}

		#endregion IEnumerable Implementations

		#region Methods

		/// <summary>
		/// Clears the columns and rows from the store.
		/// </summary>
		public void Clear()
		{
			_rcRows.Clear();
			// Rows are cleared first; that also drops every cell value before the columns go.
			_ccColumns.Clear();
		}

		/// <summary>
		/// Clears the rows from the store.
		/// </summary>
		public void Empty()
		{
			// Keeps the columns and removes rows and their cell values.
			_rcRows.Clear();
		}

		public bool IsEmpty()
		{
			return _ccCells.Count == 0 && _rcRows.Count == 0 && _ccColumns.Count == 0;
		}

		/// <summary>
		/// Creates a duplicate of this instance.
		/// </summary>
		/// <returns>new instance</returns>
		public DataStore<TColumn, TRow> Clone()
		{
			return new DataStore<TColumn, TRow>(this);
		}

		/// <summary>
		/// Creates a duplicate of this instance's schema.
		/// </summary>
		public DataStore<TColumn, TRow> SchemaClone()
		{
			return new DataStore<TColumn, TRow>(_ccColumns, _objectFactory);
		}

		/// <summary>
		/// Copies the columns of this instance.
		/// </summary>
		/// <remarks>
		/// Because a data store<> is strongly typed when derived classes are
		/// created for different column types the synchronizing the columns
		/// between differnt stores is a problem.
		/// 
		/// This method returns the columns of any store as a general IColumnCollection
		/// into the generics type.
		/// </remarks>
		public Shared.Storage.DataColumnCollection<TColumn> CopyColumns()
		{
			return new Shared.Storage.DataColumnCollection<TColumn>(_objectFactory, _ccColumns);
		}

		/// <summary>
		/// Columns are synced before the data moves; cells move before rows, and both keep their
		/// IDs so the moved values stay matched with their rows.
		/// </summary>
		internal void TransferDataFrom(DataStore<TColumn, TRow> tblSource)
		{
			_ccColumns.AddShadowSync(tblSource._ccColumns);
			_ccCells.MoveFrom(tblSource._ccCells);
			_rcRows.MoveFrom(tblSource._rcRows);
		}

		public TRow CreateRow()
		{
			return _objectFactory.CreateRow(this) as TRow;
		}

		public TRow CreateRow(IRowEx row)
		{
			return _objectFactory.CreateRow(this, row) as TRow;
		}

		/// <summary>
		/// The new row is built from the given row through the factory; only non-null values are
		/// copied when copyData is set.
		/// </summary>
		public TRow CreateRow(IDataRow rowDuplicate, bool copyData)
		{
			var rowReturn = _objectFactory.CreateRow(this, rowDuplicate) as TRow;

			if (copyData)
				_ccCells.DuplicateRow(_ccColumns, rowDuplicate, rowReturn);

			return rowReturn;
		}

		#endregion Methods
	}
}
