/*
 * An ordered set of columns belonging to one data store. Columns live in a list whose positions
 * are their ordinals, while an ID index built over that list answers lookups by column ID and
 * membership checks. Every change to the list renumbers Ordinal from the first affected position
 * and updates or rebuilds the index, so the two views agree. Adding or inserting a column sets its
 * owner to the store, and removing or clearing sets it to null. Name lookups are linear and ignore
 * case, and only AddIfMissing checks for an existing name.
 */
using System;
using System.Collections.Generic;
using System.IO;

using WelmeLio.Core.Collections.IDCollection;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.TextTable.Storage.DataStore.Constants;
using WelmeLio.Core.TextTable.Storage.DataStore.Interface;
using WelmeLio.Core.TextTable.Storage.DataStore.Interface.Internal;

namespace WelmeLio.Core.TextTable.Storage.DataStore.Storage
{
    public class DataColumnCollection<TColumn> : IDataColumnCollection
           where TColumn : DataColumn, new()
    {
        #region Members
        /// <summary>
        /// Holds the column order; a column's position here is its Ordinal.
        /// </summary>
        private readonly List<TColumn>                                       _lstColumns = new List<TColumn>();
        /// <summary>
        /// The owning store, assigned as _Owner of each added column. It is null for collections
        /// built with a public constructor, so their columns get no owner.
        /// </summary>
        private readonly IDataStoreInt                                       _dataStore;
        /// <summary>
        /// Maps column IDs to positions in _lstColumns, so it has to be updated or rebuilt after
        /// any change to the list.
        /// </summary>
        private readonly IDIndex32<TColumn>                                  _riIndex;
        #endregion

        #region Constructors
        public DataColumnCollection()
        {
            _riIndex  = new IDIndex32<TColumn>(_lstColumns);
        }

        public DataColumnCollection(int intColumnCount)
        : this(null, intColumnCount)
        {

        }

        internal DataColumnCollection(IDataStoreInt dataStore)
        {
            _dataStore = dataStore;
            _riIndex   = new IDIndex32<TColumn>(_lstColumns);
        }

        /// <summary>
        /// _dataStore is set before columns are added, so these generated columns are owned by this store.
        /// </summary>
        internal DataColumnCollection(IDataStoreInt dataStore, int intColumnCount)
        {
            _dataStore = dataStore;
            _riIndex  = new IDIndex32<TColumn>(_lstColumns);

            for (int colIndex = 0 ; colIndex < intColumnCount ; colIndex++)
            {
                // Names are numbered from 1 and padded to two digits: index 0 gives "Column 01",
                // index 9 "Column 10" and index 99 "Column 100".
                string strColumnName = string.Format("Column {0:00}", colIndex + 1);
                
                Add(strColumnName);
            }
        }

        /// <summary>
        /// Clones each column of ccCopy in order, giving it this store as owner and its position as
        /// Ordinal. The clones go straight into the list and index, without the duplicate check in
        /// _Add.
        /// </summary>
        internal DataColumnCollection(IDataStoreInt dataStore, DataColumnCollection<TColumn> ccCopy)
        {
            int intColumn = 0;
            _dataStore    = dataStore;
            _riIndex      = new IDIndex32<TColumn>(_lstColumns);
            
            foreach (IDataColumn colCopy in ccCopy)
            {
                TColumn colNew = (TColumn)colCopy.Clone();

                colNew._Owner = _dataStore;

                _lstColumns.Add(colNew);
                _riIndex.Add(colNew, intColumn);

                colNew.Ordinal = intColumn;

                intColumn++;
            }

        }

        /// <summary>
        /// Reads the layout that WriteBinary writes: an Int32 count followed by that many columns,
        /// each built by the owner's factory, so tblOwner must not be null.
        /// </summary>
        internal DataColumnCollection( IDataStoreInt tblOwner, BinaryReader binaryReader)
        {
            int       intColumns  = binaryReader.ReadInt32();
            _dataStore            = tblOwner;
            _riIndex              = new IDIndex32<TColumn>(_lstColumns);

            for (int colIndex = 0; colIndex < intColumns; colIndex++)
            {
                TColumn colNew         = tblOwner.Factory.CreateColumn(binaryReader) as TColumn;
                colNew._Owner          = _dataStore;
                
                _lstColumns.Add(colNew);
                _riIndex.Add(colNew, colIndex);

                colNew.Ordinal         = colIndex;
            }
        }

        #endregion
        #region Serialisation
        /// <summary>
        /// Writes the count and then each column in list order, which the BinaryReader constructor
        /// reads back in the same order.
        /// </summary>
        public void WriteBinary(BinaryWriter binaryWriter)
        {
            binaryWriter.Write(_lstColumns.Count);

            foreach (TColumn colCurrent in _lstColumns)
            {
                colCurrent.WriteBinary(binaryWriter);
            }
        }

        #endregion
        #region IDataColumnCollection Members

        public int Count
        {
            get
            {
                return _lstColumns.Count;
            }
        }

        public TColumn this[int index]
        {
            get
            {
                return _lstColumns[index];
            }
        }

        IDataColumn IDataColumnCollection.this[int index]
        {
            get
            {
                return _lstColumns[index];
            }
        }

        /// <summary>
        /// Returns the first column whose name matches ignoring case, or null when none does.
        /// </summary>
        public TColumn this[string strName]
        {
            get
            {
                int intIndex = _FindByName(strName);

                if (intIndex != -1)
                {
                    return _lstColumns[intIndex];
                }

                return null;
            }
        }

        IEnumerator<IDataColumn> IEnumerable<IDataColumn>.GetEnumerator()
        {
            return _lstColumns.GetEnumerator();
        }

        internal IEnumerator<TColumn> GetEnumerator()
        {
            return _lstColumns.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _lstColumns.GetEnumerator();
        }

        #region Adding
        /// <summary>
        /// Returns false instead of throwing when the column is already in the list.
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

        /// <summary>
        /// Always appends a new text column, even when a column with the same name exists.
        /// </summary>
        public TColumn Add(string strName)
        {
            TColumn newCol = new TColumn();

            newCol.Name     = strName;
            newCol.DataType = StorageType.Text;

            TColumn col = newCol;

            _Add(col);
            return col;
        }

        /// <summary>
        /// Looks the name up ignoring case and returns the existing column if found; otherwise it
        /// appends a new text column and returns that.
        /// </summary>
        public TColumn AddIfMissing(string strName)
        {
            int intIndex = IndexOf(strName);

            if (intIndex == -1)
            {
                TColumn newCol = new TColumn();

                newCol.Name     = strName;
                newCol.DataType = StorageType.Text;

                TColumn col = newCol;

                intIndex = _Add(col);
            }

            return _lstColumns[intIndex];
        }

        public TColumn Add(string strName, StorageType ctType)
        {
            TColumn newCol = new TColumn();

            newCol.Name     = strName;
            newCol.DataType = ctType;

            TColumn col = newCol;

            _Add(col);
            return col;
        }

        public TColumn AddNewCopy(DataColumn column)
        {
            TColumn newColumn = (TColumn)column.CreateNewCopy();

            _Add(newColumn);
            return newColumn;
        }

        public TColumn AddShadowCopy(IDataColumn column, string newName)
        {
            TColumn newColumn = (TColumn)column.Clone();

            newColumn.Name = newName;
            _Add(newColumn);

            return newColumn;
        }

        /// <summary>
        /// Used internally for clone operations, where there is no name change, etc.
        /// </summary>
        public TColumn AddShadowCopy(TColumn column)
        {
            TColumn newColumn = (TColumn)column.CreateShadowCopy();

            _Add(newColumn);
            return newColumn;
        }

        #endregion
        #region Insert
        /// <summary>
        /// Inserts at index, which must lie from 0 to Count; later columns shift right and are
        /// renumbered.
        /// </summary>
        public TColumn Insert(int index, string strName)
        {
            TColumn newCol = new TColumn();

            newCol.Name     = strName;
            newCol.DataType = StorageType.Text;

            TColumn col = newCol;

            _Insert(index, col);
            return col;
        }

        public TColumn Insert(int index, TColumn column)
        {
            _Insert(index, column);
            return column;
        }

        public TColumn Insert(int index, string strName, StorageType ctType)
        {
            TColumn newCol = new TColumn();

            newCol.Name     = strName;
            newCol.DataType = ctType;

            TColumn col = newCol;

            _Insert(index, col);
            return col;
        }

        public TColumn InsertNewCopy(int index, TColumn column)
        {
            TColumn newColumn = (TColumn)column.CreateNewCopy();

            _Insert(index, newColumn);
            return newColumn;
        }

        public TColumn InsertNewCopy(int index, string strName, TColumn column)
        {
            TColumn newColumn = (TColumn)column.CreateNewCopy();
            
            newColumn.Name = strName;
            _Insert(index, newColumn);

            return newColumn;
        }

        public TColumn InsertShadowCopy(int index, TColumn column)
        {
            TColumn newColumn = (TColumn)column.CreateShadowCopy();

            _Insert(index, newColumn);
            return newColumn;
        }

        #endregion
        #region Add Shadow Copies
        /// <summary>
        /// Appends a clone of every source column straight into the list and index, bypassing the
        /// duplicate check in _Add, then renumbers only the appended columns.
        /// </summary>
        public void AddShadowCopy(IDataColumnCollection columnCollection)
        {
            int intStartOrdinal = _lstColumns.Count;
            foreach (IDataColumn colCurrent in columnCollection)
            {
                TColumn newColumn = (TColumn)colCurrent.Clone();
                int     intOrdinal = _lstColumns.Count;

                newColumn._Owner  = _dataStore;

                _lstColumns.Add(newColumn);
                _riIndex.Add(newColumn, intOrdinal);
            }

            _UpdateOrdinals(intStartOrdinal);
        }

        /// <summary>
        /// Adds clones of source columns whose ID is not yet here and returns how many were added.
        /// Each clone goes at its source ordinal, or at the end if that ordinal is past Count. For
        /// example, with three local columns, a missing source column at ordinal 1 goes to position
        /// 1 and one at ordinal 5 goes to position 3. Ordinals are renumbered once, starting from
        /// the lowest insert position.
        /// </summary>
        internal int AddShadowSync(DataColumnCollection<TColumn> columnCollection)
        {
            int intStartOrdinal = _lstColumns.Count;
            int intCount        = 0;
            foreach (IDataColumn colCurrent in columnCollection)
            {
                if (FindID(colCurrent.ID) == null)
                {
                    TColumn newColumn   = (TColumn)colCurrent.Clone();
                    newColumn._Owner    = _dataStore;
                    int     intOrdinal  = Math.Min(colCurrent.Ordinal, _lstColumns.Count);
                    intStartOrdinal     = Math.Min(intStartOrdinal, intOrdinal);

                    _lstColumns.Insert(intOrdinal, newColumn);
                    
                    // The index is rebuilt so shifted columns keep their current positions.
                    _riIndex.Rebuild();
                    
                    intCount++;
                }
            }

            if (intCount > 0)
            {
                _UpdateOrdinals(intStartOrdinal);
            }

            return intCount;
        }

        #endregion
        #region Removing Columns
        /// <summary>
        /// Finds the position through the ID index and throws IndexOutOfRangeException when the
        /// column is not here. Otherwise it removes the column from the index and the list, clears
        /// its owner and renumbers the columns after it.
        /// </summary>
        public void Remove(TColumn column)
        {
            int intIndex  = _riIndex.GetIndex(column);
            
            if (intIndex != -1)
            {
                TColumn colRemove = _lstColumns[intIndex];

                _riIndex.Remove(column);
                _lstColumns.RemoveAt(intIndex);

                colRemove._Owner = null;
                
                _UpdateOrdinals(intIndex);
            }
            else
            {
                throw new IndexOutOfRangeException("Remove column: '" + column.ID.ToString() + "' not found.");
            }
        }

        /// <summary>
        /// Works by list position, so an out-of-range index fails at the list access before
        /// anything changes.
        /// </summary>
        public void RemoveAt(int index)
        {
            TColumn colRemove  = _lstColumns[index];

            _lstColumns.RemoveAt(index);
            colRemove._Owner   = null;
            _riIndex.Remove(colRemove);

            _UpdateOrdinals(index);
        }

        /// <summary>
        /// Columns that are not found are skipped silently. Each removal renumbers from its own
        /// position before the next column is looked up.
        /// </summary>
        public void RemoveAll(IEnumerable<TColumn> columns)
        {
            int intIndex;
            foreach (TColumn column in columns)
            {
                intIndex  = _riIndex.GetIndex(column);

                if (intIndex != -1)
                {
                    TColumn colOwned   = _lstColumns[intIndex];
                    _riIndex.Remove(column);

                    _lstColumns.RemoveAt(intIndex);
                    colOwned._Owner    = null;

                    _UpdateOrdinals(intIndex);
                }
            }
        }

        /// <summary>
        /// An empty collection is left untouched; otherwise every column loses its owner before the
        /// list is emptied and the index rebuilt.
        /// </summary>
        public void Clear()
        {
            if (_lstColumns.Count > 0)
            {
                foreach (TColumn column in _lstColumns)
                {
                    column._Owner = null;
                }

                _lstColumns.Clear();
                _riIndex.Rebuild();
            }
        }

        #endregion
        #region Finding Columns
        public int IndexOf(TColumn value)
        {
            return _riIndex.GetIndex(value);
        }

        /// <summary>
        /// Scans linearly and returns the first position where funcFind is true, or -1.
        /// </summary>
        public int IndexOf(Func<TColumn, bool> funcFind)
        {
            for (int intCount = 0 ; intCount < _lstColumns.Count ; intCount++)
            {
                if (funcFind(_lstColumns[intCount]))
                {
                    return intCount;
                }
            }

            return -1;
        }

        /// <summary>
        /// Uses the same case-insensitive match as the name indexer, but returns a position instead
        /// of a column.
        /// </summary>
        public int IndexOf(string strName)
        {
            return IndexOf(col => string.Equals(col.Name, strName, StringComparison.OrdinalIgnoreCase));
        }

        public bool Contains(string strName)
        {
            return (IndexOf(strName) != -1);
        }

        /// <summary>
        /// Membership is checked through the ID index, not by scanning the list.
        /// </summary>
        public bool Contains(TColumn value)
        {
            return _riIndex.Contains(value);
        }

        public int FindIDIndex(UInt32 uintID)
        {
            return _riIndex.GetIndexByID(uintID);
        }

        public TColumn FindID(UInt32 uintID)
        {
            return _riIndex[uintID];
        }

        /// <summary>
        /// Sorts the list with a comparer built from idrcSource, then renumbers every ordinal and
        /// rebuilds the index to match the new order.
        /// </summary>
        internal void AlignOrder(IIdenifiableCollection<UInt32, TColumn> idrcSource)
        {
            IDIndexComparer32<TColumn> comparer = new IDIndexComparer32<TColumn>(idrcSource);

            _lstColumns.Sort(comparer);
            _UpdateOrdinals(0);
            _riIndex.Rebuild();
        }

        #endregion
        #region Moving Columns
        /// <summary>
        /// Moves a column to movePosition, which may range from 0 to Count, and returns its final
        /// position. It returns -1 when the column is missing, is already there, or the position is
        /// out of range. With A,B,C,D, moving A to 4 removes it, clamps 4 to the new count of 3 and
        /// yields B,C,D,A, returning 3; moving D to 1 yields A,D,B,C. Renumbering starts at the
        /// lower of the old and new positions.
        /// </summary>
        public int MoveTo(TColumn columnFind, int movePosition)
        {
            int intIndex = _lstColumns.IndexOf(columnFind);

            if (intIndex != -1 && intIndex != movePosition && movePosition >= 0 && movePosition <= _lstColumns.Count)
            {
                TColumn moveCol  = _lstColumns[intIndex];

                _lstColumns.RemoveAt(intIndex);

                movePosition = Math.Min(movePosition, _lstColumns.Count);
                _lstColumns.Insert(movePosition, moveCol);

                _UpdateOrdinals(Math.Min(intIndex, movePosition));
                _riIndex.Rebuild();

                return movePosition;
            }

            return -1;
        }

        #endregion
        #endregion
        #region Helper Functions
        /// <summary>
        /// Throws ArgumentException when the column is already indexed. Otherwise it appends the
        /// column, records its position in the index, sets only its own ordinal and returns that
        /// position.
        /// </summary>
        private int _Add(TColumn value)
        {
            if (Contains(value))
            {
                throw new ArgumentException("Column already exists in the ColumnCollection", "Column");
            }

            int newIndex =    _lstColumns.Count;
            value._Owner = _dataStore;

            _lstColumns.Add(value);
            _riIndex.Add(value, newIndex);

            _UpdateOrdinals(newIndex);

            return newIndex;
        }

        /// <summary>
        /// Unlike _Add, insertion shifts later columns, so the whole index is rebuilt and ordinals
        /// are renumbered from index onward.
        /// </summary>
        private void _Insert(int index, TColumn value)
        {
            if (Contains(value))
            {
                throw new ArgumentException("Column already exists in the ColumnCollection", "Column");
            }

            value._Owner = _dataStore;

            _lstColumns.Insert(index, value);
            _riIndex.Rebuild();

            _UpdateOrdinals(index);
        }

        /// <summary>
        /// Sets each column's Ordinal to its list position from intStart to the end; callers pass
        /// the first position that changed.
        /// </summary>
        private void _UpdateOrdinals(int intStart)
        {
            for (int ordinal = intStart ; ordinal < _lstColumns.Count ; ordinal++)
            {
                _lstColumns[ordinal].Ordinal = ordinal;
            }
        }

        /// <summary>
        /// Compares names with ordinal, case-insensitive rules and returns the first match or -1. A
        /// null strName matches only a column whose name is also null.
        /// </summary>
        private int _FindByName(string strName)
        {
            for (int intIndex = 0 ; intIndex < _lstColumns.Count ; intIndex++)
            {
                if (string.Compare(strName, this[intIndex].Name, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return intIndex;
                }
            }

            return -1;
        }
        #endregion
    }
}
