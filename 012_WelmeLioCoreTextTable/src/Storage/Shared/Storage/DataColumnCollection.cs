namespace WelmeLio.Core.TextTable.Storage.Shared.Storage
{
    using WelmeLio.Core.Collections.IDCollection;
    using WelmeLio.Core.Collections.Interfaces;
    using WelmeLio.Core.TextTable.Storage.Shared.Interface;
    using WelmeLio.Core.TextTable.Storage.Shared.Interface.Internal;
    using System;
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// Keeps the column list, each column's Ordinal and the ID index in step; every change to the
    /// list is followed by an ordinal update from the first affected position, or by an index
    /// rebuild.
    /// </summary>
    public class DataColumnCollection<TColumn>
        : IDataColumnCollectionInt
        where TColumn : DataColumn, IDataColumn
    {
        readonly List<TColumn> _lstColumns = new();

        private readonly IEntityFactory _entityFactory;
        private readonly IDFactory _idFactory;
        private readonly IDIndex32<TColumn> _riIndex;

        public DataColumnCollection(IEntityFactory entityFactory)
        {
            _entityFactory = entityFactory;
            _idFactory = new();
            // The index is built over the same list instance, so it must be created before any
            // column is added.
            _riIndex = new(_lstColumns);
        }


        protected internal DataColumnCollection(IEntityFactory entityFactory, IDataColumnCollection ccCopy)
        {
            _entityFactory = entityFactory;
            _idFactory = new();
            _riIndex = new(_lstColumns);

            TColumn col;
            int intColIndex = 0;
            foreach (var item in ccCopy)
            {
                col = (TColumn)_entityFactory.CreateColumn(this, item);
                col._Owner = this;
                _lstColumns.Add(col);
                _riIndex.Add(col, intColIndex);
                intColIndex++;
            }
            // Runs after the loop so every copied column gets its position and the ID factory is
            // synced to the highest copied ID.
            _UpdateOrdinals(0);
        }

        /// <summary>
        /// Create a DataColumnCollection with a given number of columns
        /// </summary>
        /// <param name="dataStore">Owning data store</param>
        /// <param name="intColumnCount">Number of columns create</param>
        internal DataColumnCollection(IStoreInt dataStore, int intColumnCount)
        {
            _entityFactory = dataStore.Factory;
            _idFactory = dataStore.IDFactory;
            _riIndex = new(_lstColumns);

            for (int x = 0; x < intColumnCount; x++)
            {
                // Names are one-based and padded to two digits, e.g. x = 0 gives "Column 01" and x
                // = 11 gives "Column 12".
                string strName = string.Format("Column {0:00}", (x + 1));
                Add(strName);
            }
        }

        internal DataColumnCollection(IStoreInt dataStore, IDataColumnCollection ccCopy)
        {
            _entityFactory = dataStore.Factory;
            _idFactory = dataStore.IDFactory;
            // A store without an ID factory still gets a private one, so later ordinal updates
            // have something to sync.
            _idFactory ??= new();
            _riIndex = new(_lstColumns);

            TColumn col;
            int intColIndex = 0;
            foreach (var item in ccCopy)
            {
                col = (TColumn)_entityFactory.CreateColumn(this, item);
                col._Owner = this;
                _lstColumns.Add(col);
                _riIndex.Add(col, intColIndex);
                intColIndex++;
            }
            _UpdateOrdinals(0);
        }

        /// <summary>
        /// Create a data column collection from a binary reader stream
        /// </summary>
        internal DataColumnCollection(IStoreInt tblOwner, BinaryReader binaryReader)
        {
            _entityFactory = tblOwner.Factory;
            _idFactory = tblOwner.IDFactory;
            _riIndex = new(_lstColumns);

            // The stream holds a column count followed by that many column records, the layout
            // WriteBinary writes.
            int intColCount = binaryReader.ReadInt32();
            TColumn col;
            for (int i = 0; i < intColCount; i++)
            {
                col = tblOwner.Factory.CreateColumn(this, binaryReader) as TColumn;
                col._Owner = this;
                _lstColumns.Add(col);
                _riIndex.Add(col, i);
                // Ordinals are set directly here and the ID factory is synced with each loaded ID.
                col.Ordinal = i;
                _idFactory.SyncColumnID(col.ID);
            }
        }


        public void WriteBinary(BinaryWriter binaryWriter)
        {
            binaryWriter.Write(_lstColumns.Count);
            foreach (var column in _lstColumns)
                column.WriteBinary(binaryWriter);
        }

        #region IDataColumnCollection

        public int Count => _lstColumns.Count;

        public TColumn this[int index]
            => _lstColumns[index];
        IDataColumn IDataColumnCollection.this[int index]
            => _lstColumns[index];

        public TColumn this[string strName] => this.FindByName(strName);

        IEnumerator<IDataColumn> IEnumerable<IDataColumn>.GetEnumerator()
            => this._lstColumns.GetEnumerator();

        internal IEnumerator<TColumn> GetEnumerator()
            => _lstColumns.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            => _lstColumns.GetEnumerator();

        #endregion

        #region IDataColumnCollectionInt
        internal IDFactory IDFactory => this._idFactory;
        IDFactory IDataColumnCollectionInt.IDFactory => _idFactory;
        #endregion

        /// <summary>
        /// Returns false when the column is already in the list; the check compares by reference
        /// through List.Contains.
        /// </summary>
        public bool Add(TColumn column)
        {
            if (!_lstColumns.Contains(column))
            {
                _Add(column);
                return true;
            }
            return false;
        }

        public TColumn Add(string strName, Action<TColumn> actionConfigure = null)
        {
            var col = (TColumn)_entityFactory.CreateColumn(this);
            col.Name = strName;
            actionConfigure?.Invoke(col);
            _Add(col);
            return col;
        }


        /// <summary>
        /// Add a new column to this collection
        /// </summary>
        /// <param name="strName">Name of column</param>
        /// <returns>Column added or existing named column</returns>
        public TColumn AddIfMissing(string strName)
        {
            // The name match ignores case, so "name" finds an existing "Name" and no new column is
            // added.
            var intIndex = this.IndexOf(strName);
            if (intIndex == -1)
            {
                var col = (TColumn)_entityFactory.CreateColumn(this);
                col.Name = strName;
                // _Add returns the new column's index, so the lookup below works on both paths.
                intIndex = _Add(col);
            }
            return _lstColumns[intIndex];
        }

        /// <summary>
        /// Add a new column to this collection
        /// </summary>
        /// <param name="strName">Name of column</param>
        /// <param name="ctType">StorageType of column</param>
        /// <returns>Column added</returns>
        public TColumn Add(string strName, Constants.StorageType ctType)
        {
            var col = (TColumn)_entityFactory.CreateColumn(this);
            col.Name = strName;
            col.DataType = ctType;
            _Add(col);
            return col;
        }

        /// <summary>
        /// Add new column to this collection using the provided column's definition
        /// </summary>
        /// <param name="column">Column to copy definition from</param>
        public TColumn AddNewCopy(DataColumn column)
        {
            // The copy comes from the source column and not from this collection's factory.
            TColumn col = (TColumn)column.CreateNewCopy();
            _Add(col);
            return col;
        }

        /// <summary>
        /// Add new column to this collection using the provided column's definition
        /// </summary>
        /// <param name="column">Column to copy definition from</param>
        /// <param name="newName">Name of new column</param>
        public TColumn AddShadowCopy(IDataColumn column, string newName)
        {
            var col = (TColumn)_entityFactory.CreateColumn(this, column);
            col.Name = newName;
            _Add(col);
            return col;
        }

        public TColumn AddShadowCopy(TColumn column)
        {
            var col = (TColumn)_entityFactory.CreateColumn(this, column);
            _Add(col);
            return col;
        }

        public TColumn AddShadowCopy(IColumnEx column)
        {
            var col = (TColumn)_entityFactory.CreateColumn(this, column);
            _Add(col);
            return col;
        }


        /// <summary>
        /// Insert a column into this collection at given index
        /// </summary>
        /// <param name="index">Desired index of column</param>
        /// <param name="strName">Name of column</param>
        /// <returns>Column added</returns>
        public TColumn Insert(int index, string strName)
        {
            var col = (TColumn)_entityFactory.CreateColumn(this);
            col.Name = strName;
            // A column inserted by name alone is always stored as Text.
            col.DataType = Constants.StorageType.Text;
            _Insert(index, col);
            return col;
        }

        /// <summary>
        /// Insert a column into this collection at given index
        /// </summary>
        /// <param name="index">Desired index of column</param>
        /// <param name="column">Column to insert into collection</param>
        /// <returns>Column added</returns>
        public TColumn Insert(int index, TColumn column)
        {
            _Insert(index, column);
            return column;
        }

        /// <summary>
        /// Insert a column into this collection at given index
        /// </summary>
        /// <param name="index">Desired index of column</param>
        /// <param name="strName">Name of column</param>
        /// <param name="ctType">StorageType of column</param>
        /// <returns>Column added</returns>
        public TColumn Insert(int index, string strName, Constants.StorageType ctType)
        {
            var col = (TColumn)_entityFactory.CreateColumn(this);
            col.Name = strName;
            col.DataType = ctType;
            _Insert(index, col);
            return col;
        }

        /// <summary>
        /// Add new column to this collection using the provided column's definition
        /// </summary>
        /// <param name="column">Column to copy definition from</param>
        /// <returns>Column added</returns>
        public TColumn InsertNewCopy(int index, TColumn column)
        {
            var col = (TColumn)column.CreateNewCopy();
            _Insert(index, col);
            return col;
        }

        /// <summary>
        /// Add new column to this collection using the provided column's definition and a new name
        /// </summary>
        /// <param name="column">Column to copy definition from</param>
        /// <returns>Column added</returns>
        public TColumn InsertNewCopy(int index, string strName, TColumn column)
        {
            var col = (TColumn)column.CreateNewCopy();
            col.Name = strName;
            _Insert(index, col);
            return col;
        }

        /// <summary>
        /// Add new column to this collection using the provided column's shadow copy
        /// </summary>
        /// <param name="column">Column to copy shadow of</param>
        /// <returns>Column added</returns>
        public TColumn InsertShadowCopy(int index, TColumn column)
        {
            var col = (TColumn)column.CreateShadowCopy();
            _Insert(index, col);
            return col;
        }

        /// <summary>
        /// Add new column(s) to this collection using the provided column collection's shadow copies
        /// </summary>
        /// <param name="columnCollection">Column collection to copy shadow of</param>
        public void AddShadowCopy(IDataColumnCollection columnCollection)
        {
            // Ordinals are updated once from the first appended position, not once per column.
            var intStartIndex = _lstColumns.Count;
            foreach (IDataColumn item in columnCollection)
            {
                // Clones keep the source IDs, so this collection can end up with IDs that match
                // the source's.
                var col = ((TColumn)item.Clone());
                var intColIndex = _lstColumns.Count;
                col._Owner = this;
                _lstColumns.Add(col);
                _riIndex.Add(col, intColIndex);
            }
            _UpdateOrdinals(intStartIndex);
        }

        /// <summary>
        /// Adds only columns whose ID is not present yet and returns how many were added.
        /// </summary>
        internal int AddShadowSync(DataColumnCollection<TColumn> columnCollection)
        {
            var intStartIndex = _lstColumns.Count;

            int intaddCols = 0;
            foreach (var item in columnCollection)
            {
                var col = FindID(item.ID);
                if (col == null)
                {
                    col = ((TColumn)item.Clone());
                    col._Owner = this;
                    // Tries to keep the source position; an ordinal past the end appends instead,
                    // e.g. ordinal 7 with 3 columns inserts at 3.
                    var intColIndex = Math.Min(item.Ordinal, _lstColumns.Count);
                    _lstColumns.Insert(intColIndex, col);
                    // Tracks the lowest insert position, because an insert shifts every later
                    // column.
                    intStartIndex = Math.Min(intStartIndex, intColIndex);
                    _riIndex.Add(col, intColIndex);
                    intaddCols++;
                }
            }

            if (intaddCols > 0)
                _UpdateOrdinals(intStartIndex);
            return intaddCols;
        }

        /// <summary>
        /// Clear existing columns and replace them with copy of given column details
        /// </summary>
        /// <param name="columns">Column details to import</param>
        public void SetFrom(IEnumerable<IColumnEx> columns)
        {
            // Cleared columns keep their old _Owner value here, unlike Clear.
            _lstColumns.Clear();
            foreach (var col in columns)
            {
                var column = _entityFactory.CreateColumn(this, col) as TColumn;
                column._Owner = this;
                _lstColumns.Add(column);
            }
            _UpdateOrdinals(0);
            // The index is rebuilt after the loop because the columns were added to the list
            // without being indexed.
            _riIndex.Rebuild();
        }

        /// <summary>
        /// Remover a column from the collection
        /// </summary>
        /// <param name="column">Column to remove from collection</param>
        public void Remove(TColumn column)
        {
            var intIndex = _riIndex.GetIndex(column);
            if (intIndex != -1)
            {
                var removedColumn = _lstColumns[intIndex];
                // The index entry is removed before the list shrinks; positions after it are fixed
                // by the ordinal update below.
                _riIndex.Remove(column);
                _lstColumns.RemoveAt(intIndex);
                removedColumn._Owner = null;
                _UpdateOrdinals(intIndex);
            }
            else
            {
                // A column that is not in the collection is an error here, while RemoveAll skips
                // it without an error.
                throw new IndexOutOfRangeException("Remove column: '" + column.ID.ToString() + "' not found.");
            }
        }

        /// <summary>
        /// Remove a column from the collection
        /// </summary>
        /// <param name="index">Index of column to remove</param>
        public void RemoveAt(int index)
        {
            // Throws ArgumentOutOfRangeException from the list when the index is out of range.
            var col = _lstColumns[index];
            _lstColumns.RemoveAt(index);
            col._Owner = null;
            _riIndex.Remove(col);
            _UpdateOrdinals(index);
        }

        /// <summary>
        /// Batched remove of columns from the collection
        /// </summary>
        /// <param name="columns">Columns to remove from collection</param>
        public void RemoveAll(IEnumerable<TColumn> columns)
        {
            // Each removal updates ordinals right away, so later index lookups in the loop see
            // current positions.
            foreach (var column in columns)
            {
                var intIndex = _riIndex.GetIndex(column);
                if (intIndex != -1)
                {
                    var removedColumn = _lstColumns[intIndex];
                    _riIndex.Remove(column);
                    _lstColumns.RemoveAt(intIndex);
                    removedColumn._Owner = null;
                    _UpdateOrdinals(intIndex);
                }
            }
        }

        /// <summary>
        /// Clear all columns from the collection
        /// </summary>
        public void Clear()
        {
            if (_lstColumns.Count > 0)
            {
                // Detaches every column first, so they can be added to another collection later.
                foreach (var col in _lstColumns)
                    col._Owner = null;

                _lstColumns.Clear();
                _riIndex.Rebuild();
            }
        }

        /// <summary>
        /// Search for column index in collection
        /// </summary>
        /// <param name="value">Column to search collection for</param>
        /// <returns>Index if found else -1</returns>
        public int IndexOf(TColumn value)
            => _riIndex.GetIndex(value);

        /// <summary>
        /// Search for column index in collection
        /// </summary>
        /// <param name="funcFind">Function: item -> bool; called to test each column</param>
        /// <returns>Index if found else -1</returns>
        public int IndexOf(Func<TColumn, bool> funcFind)
        {
            for (int i = 0; i < _lstColumns.Count; i++)
            {
                if (funcFind(_lstColumns[i]))
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Search for column index in collection
        /// </summary>
        /// <param name="strName">Column name to search collection for</param>
        /// <returns>Index if found else -1</returns>
        public int IndexOf(string strName)
            => this.IndexOf(x => string.Compare(x.Name, strName, StringComparison.OrdinalIgnoreCase) == 0);

        public bool IsIndexInRange(int intIndex)
            => intIndex >= 0 && intIndex < _lstColumns.Count;


        /// <summary>
        /// Check for column name in collection
        /// </summary>
        /// <param name="strName">Column name to search collection for</param>
        /// <returns>True if column name exists</returns>
        public bool Contains(string strName)
            => this.IndexOf(strName) != -1;

        /// <summary>
        /// Check if column exists
        /// </summary>
        /// <param name="value">Column to search collection for</param>
        /// <returns>True if column exists</returns>
        public bool Contains(TColumn value)
            => _riIndex.Contains(value);


        public bool ContainsID(uint uintID)
            => _riIndex.ContainsID(uintID);

        /// <summary>
        /// Search for column in collection
        /// </summary>
        /// <param name="funcFind">Function: item -> bool; called to test each column</param>
        /// <returns>Column if found else null</returns>
        public TColumn Find(Func<TColumn, bool> funcFind)
        {
            var index = this.IndexOf(funcFind);
            if (index != -1)
                return _lstColumns[index];
            return null;
        }

        public int FindIDIndex(uint uintID)
            => _riIndex.GetIndexByID(uintID);

        public TColumn FindID(uint uintID)
            => _riIndex[uintID]; 

        public TColumn FindByName(string strName)
        {
            int intColIndex = FindIndexByName(strName);
            if (intColIndex != -1)
                return _lstColumns[intColIndex];
            return null;
        }

        public int FindIndexByName(string strName)
        {
            for (int i = 0; i < _lstColumns.Count; i++)
            {
                if (string.Compare(strName, this[i].Name, StringComparison.OrdinalIgnoreCase) == 0)
                    return i;
            }
            return -1;
        }


        public void TrimIDs()
        {
            // Finds the highest ID in use, or 0 when empty, so new IDs continue just above it
            // after the reset.
            uint newColID = 0;
            for (int i = 0; i < _lstColumns.Count; i++)
                newColID = Math.Max(newColID, _lstColumns[i].ID);

            _idFactory.Reset();
            _idFactory.SyncColumnID(newColID);
        }

        internal void AlignOrder(IIdenifiableCollection<uint, TColumn> idrcSource)
        {
            var ixcComparer = new IDIndexComparer32<TColumn>(idrcSource);
            // The sort follows the source's ID order; ordinals and the index are rebuilt after it
            // because every position may have changed.
            _lstColumns.Sort(ixcComparer);
            _UpdateOrdinals(0);
            _riIndex.Rebuild();
        }

        public int MoveTo(TColumn columnFind, int movePosition)
        {
            // Searches by reference in the list and not through the ID index.
            var intOldColIndex = _lstColumns.IndexOf(columnFind);
            if (intOldColIndex != -1 &&
                intOldColIndex != movePosition &&
                movePosition >= 0 &&
                movePosition <= _lstColumns.Count)
            {
                var col = _lstColumns[intOldColIndex];
                _lstColumns.RemoveAt(intOldColIndex);
                movePosition = Math.Min(movePosition, _lstColumns.Count);
                _lstColumns.Insert(movePosition, col);
                // Only positions from the lower of the old and new index onward have changed.
                _UpdateOrdinals(Math.Min(intOldColIndex, movePosition));
                _riIndex.Rebuild();
                return movePosition;
            }
            else
                return -1;
        }

        private int _Add(TColumn value)
        {
            // Only a column that already has an owner and is found here is refused; a new column
            // has no owner, so the lookup is skipped.
            if (value._Owner != null && Contains(value))
                throw new ArgumentException("Column already exists in the ColumnCollection", "Column");

            var intColIndex = _lstColumns.Count;
            value._Owner = this;
            _lstColumns.Add(value);
            _riIndex.Add(value, intColIndex);
            // Also syncs the ID factory with this column's ID, so IDs made later do not collide
            // with it.
            _UpdateOrdinals(intColIndex);
            return intColIndex;
        }

        private void _Insert(int index, TColumn value)
        {
            if (value._Owner != null && Contains(value))
                throw new ArgumentException("Column already exists in the ColumnCollection", "Column");

            value._Owner = this;
            // An index past Count throws from List.Insert before the index or the owner state is
            // updated further.
            _lstColumns.Insert(index, value);
            _riIndex.Add(value, index);
            _UpdateOrdinals(index);
        }

        /// <summary>
        /// Sets Ordinal to the list position from intStart to the end and passes the highest ID in
        /// that range to the factory; an empty range syncs with 0.
        /// </summary>
        private void _UpdateOrdinals(int intStart)
        {
            TColumn column;
            uint uintNewColumnID = 0;
            for (int i = intStart; i < _lstColumns.Count; i++)
            {
                column = _lstColumns[i];
                column.Ordinal = i;
                uintNewColumnID = Math.Max(uintNewColumnID, column.ID);
            }

            _idFactory.SyncColumnID(uintNewColumnID);
        }
    }
}
