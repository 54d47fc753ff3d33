/*
 * Keeps an ordered list of columns together with an ID index built over that same list, and keeps
 * each column's Ordinal equal to its list position. Most public mutators first call CheckEdit,
 * which passes only while BeginEdit is active or when there is no owning cell store. They then
 * change the list and the index together, renumber ordinals from the first changed position, and
 * raise ColumnChange events. Renumbering also hands the largest column ID it scanned to the shared
 * IDFactory's SyncColumnID. HoldEvents can hold those events back, and the final release raises
 * one Reset.
 */
using WelmeLio.Core.Collections.IDCollection;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Events;
using WelmeLio.Core.TextTable.Storage.Shared;
using WelmeLio.Core.TextTable.Storage.Shared.Helper;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Constant;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Events;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Shared;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable
{
    using TextTable = WelmeLio.Core.TextTable;

    /// <summary>
    /// Only the list, the ID index and the hold state are serialized. After deserialization the
    /// owner and factory are null until UpdateOwner runs. The display-name policy is also null, so
    /// ColumnDisplayName falls back to the column's Name.
    /// </summary>
    [Serializable]
    public class ColumnCollection : IColumnCollection, IEnumerable<Column>
    {
        /// <summary>
        /// Null means a standalone collection, which CanEdit treats as always editable and which
        /// uses its own IDFactory.
        /// </summary>
        [NonSerialized]
        private ICellStore _csOwner;
        /// <summary>
        /// Taken from the owner when one exists, so the columns and their owner share one factory.
        /// </summary>
        [NonSerialized]
        private IDFactory _idFactory;
        /// <summary>
        /// The list order is the column order, and every position-based member reads from it.
        /// </summary>
        private readonly List<Column> _lstColumns = new List<Column>();
        /// <summary>
        /// Built over _lstColumns and must follow every list change, either through Add/Remove or
        /// through Rebuild/UpdateSource.
        /// </summary>
        private readonly IDIndex32<Column> _riIndex;
        [NonSerialized]
        private IEmptyColumnNamePolicy _columnDisplayNamePolicy = new EmptyColumnNamePolicyNumeric();
        [NonSerialized]
        private bool _bAllowEdit;
        /// <summary>
        /// Incremented once for each ColumnChange event that gets past the hold test.
        /// </summary>
        [NonSerialized]
        private int _intChangeCount;
        /// <summary>
        /// Tracks active holds on ColumnChange events and is read by HoldEvents and OnColumnChange.
        /// </summary>
        private readonly HoldState _holdColumnsChange = new HoldState();

        public ColumnCollection()
        {
            // A standalone collection gets a private factory, because there is no owner to share
            // one with.
            _idFactory = new IDFactory();
            _riIndex = new IDIndex32<Column>(_lstColumns);
        }

        public ColumnCollection(int intColumnCount)
            : this(null, intColumnCount)
        {
        }

        public ColumnCollection(IColumnCollection ccCopy)
            : this(null, ccCopy)
        {
        }

        internal ColumnCollection(ICellStore tblOwner)
        {
            _csOwner = tblOwner;
            _idFactory = _csOwner?.IDFactory ?? new IDFactory();
            _riIndex = new IDIndex32<Column>(_lstColumns);
        }

        internal ColumnCollection(ICellStore tblOwner, int intColumnCount)
        {
            _csOwner = tblOwner;
            _idFactory = _csOwner?.IDFactory ?? new IDFactory();
            _riIndex = new IDIndex32<Column>(_lstColumns);
            // Names are one-based with two digits: column 0 becomes "Column 01", column 9 becomes
            // "Column 10" and column 99 becomes "Column 100". Each column goes through _Add, so it
            // is indexed and raises Added.
            for (int intColumn = 0; intColumn < intColumnCount; intColumn++)
            {
                string strName = string.Format("Column {0:00}", intColumn + 1);
                _Add(new Column(this, strName, TextType.Text));
            }
        }

        internal ColumnCollection(ICellStore tblOwner, IColumnCollection ccCopy)
        {
            Column colCopy;
            int intPos = 0;
            _csOwner = tblOwner;
            _idFactory = _csOwner?.IDFactory ?? new IDFactory();
            _riIndex = new IDIndex32<Column>(_lstColumns);
            // Copies are appended directly rather than through _Add, so no events are raised, and
            // ordinals are set once after the loop.
            foreach (Column col in ccCopy)
            {
                colCopy = new Column(this, col, false);
                _lstColumns.Add(colCopy);
                _riIndex.Add(colCopy, intPos);
                intPos++;
            }
            _UpdateOrdinals(0);
        }

        internal ColumnCollection(ICellStore tblOwner, BinaryReader binaryReader, IIDMap idMap)
        {
            int icCount;
            Column colCopy;
            int intPos = 0;
            _csOwner = tblOwner;
            _idFactory = _csOwner?.IDFactory ?? new IDFactory();
            _riIndex = new IDIndex32<Column>(_lstColumns);
            // A count that is zero or negative leaves the collection empty, since the loop runs
            // only while icCount > 0.
            icCount = binaryReader.ReadInt32();
            for (; icCount > 0; icCount--)
            {
                // Each column reads its own data and passes it through idMap, mirroring
                // Column.WriteBinary.
                colCopy = new Column(this, binaryReader, idMap);
                _lstColumns.Add(colCopy);
                _riIndex.Add(colCopy, intPos);
                intPos++;
            }
            _UpdateOrdinals(0);
        }

        public void WriteBinary(BinaryWriter binaryWriter)
        {
            // The layout is an Int32 count followed by each column's own binary form, which is
            // what the BinaryReader constructor expects.
            binaryWriter.Write(_lstColumns.Count);
            foreach (Column col in _lstColumns)
                col.WriteBinary(binaryWriter);
        }

        public int Count
        {
            get { return _lstColumns.Count; }
        }

        internal ICellStore Table
        {
            get { return _csOwner; }
        }

        public IDFactory IDFactory { get => _idFactory; }

        #region IColumnCollection Members

        public Column this[int index]
        {
            get { return _lstColumns[index]; }
        }

        public Column this[string strName]
        {
            get
            {
                // The lookup is case-insensitive and takes the first match, and a missing name
                // yields null instead of throwing.
                int intCol = this.FindByName(strName);
                return (intCol == -1) ? null : _lstColumns[intCol];
            }
        }
        #endregion

        #region Editable Members

        internal int ChangeCount
        {
            get { return _intChangeCount; }
            // The setter lets callers reset or rebase the count that OnColumnChange advances.
            set { _intChangeCount = value; }
        }

        public void BeginEdit()
        {
            // Editing is not reentrant: a second BeginEdit throws, so each BeginEdit must be
            // paired with one EndEdit.
            if (!_bAllowEdit)
            {
                _bAllowEdit = true;
                OnEditStarted();
            }
            else
                throw new ArgumentException("Columns are already being edited.");
        }

        public void EndEdit()
        {
            if (_bAllowEdit)
            {
                _bAllowEdit = false;
                OnEditCompleted();
            }
            else
                throw new ArgumentException("Columns are not being edited.");
        }

        public bool CanEdit()
        {
            // A collection without an owner is always editable, and one with an owner is editable
            // only between BeginEdit and EndEdit.
            return (_bAllowEdit == true || _csOwner == null);
        }

        internal bool Add(Column column)
        {
            // This path skips CheckEdit and uses List.Contains rather than the ID index. It
            // reports a duplicate by returning false instead of throwing.
            if (!_lstColumns.Contains(column))
            {
                _Add(column);
                return true;
            }
            return false;
        }

        public Column Add(string strName)
        {
            // Names are not checked for uniqueness, so two columns can share a name. FindAdd and
            // AddNextName avoid that.
            CheckEdit();
            Column colNew = new Column(this, strName, TextType.Text);
            _Add(colNew);
            return colNew;
        }

        public void AddRange(IEnumerable<string> nameList)
        {
            CheckEdit();
            Column colNew;
            // Each name is added separately, so one Added event is raised per column.
            foreach (string name in nameList)
            {
                colNew = new Column(this, name, TextType.Text);
                _Add(colNew);
            }
        }

        public Column Add(string strName, TextType ctType)
        {
            CheckEdit();
            Column colNew = new Column(this, strName, ctType);
            _Add(colNew);
            return colNew;
        }

        public Column Add(string strName, Type typeSystem)
        {
            CheckEdit();
            Column colNew = new Column(this, strName, typeSystem);
            _Add(colNew);
            return colNew;
        }

        internal Column AddCopy(Column colCopy)
        {
            CheckEdit();
            Column colNew = new Column(this, colCopy, false);
            _Add(colNew);
            return colNew;
        }

        public Column AddCopy(string strName, Column colCopy)
        {
            CheckEdit();
            Column colNew = new Column(this, strName, colCopy);
            _Add(colNew);
            return colNew;
        }

        public Column AddCopy(IColumnEx colCopy)
        {
            CheckEdit();
            Column colNew = new Column(this, colCopy, false);
            _Add(colNew);
            return colNew;
        }

        public void AddCopy(IColumnCollection ccSource)
        {
            CheckEdit();
            Column colNew;
            int intCol, intFirst;
            intFirst = _lstColumns.Count;

            // Fire reseting
            OnColumnChange(Events.ColumnChangeType.Reseting, -1);

            foreach (Column colCopy in ccSource)
            {
                colNew = new Column(this, colCopy, false);
                intCol = _lstColumns.Count;
                _lstColumns.Add(colNew);
                _riIndex.Add(colNew, intCol);
            }
            _UpdateOrdinals(intFirst);

            // Fire reset
            OnColumnChange(Events.ColumnChangeType.Reset, -1);
        }

        public int AddSync(IColumnCollection ccSource)
        {
            CheckEdit();
            Column colNew;
            int intCol, intFirst;
            int intUpdates = 0;
            intFirst = _lstColumns.Count;
            // Only columns whose ID is missing here are copied. Each is inserted at its source
            // ordinal, clamped to the current count: with 3 columns, a source column at ordinal 5
            // lands at index 3. intFirst tracks the lowest insert position so renumbering starts
            // there.
            foreach (Column colCopy in ccSource)
            {
                if (FindID(colCopy.ID) == null)
                {
                    colNew = new Column(this, colCopy, false);
                    intCol = Math.Min(colCopy.Ordinal, _lstColumns.Count);
                    _lstColumns.Insert(intCol, colNew);
                    intFirst = Math.Min(intFirst, intCol);
                    _riIndex.Add(colNew, intCol);
                    intUpdates++;
                }
            }
            // Reset is raised without a preceding Reseting, and only when at least one column was
            // added. The return value is the number added.
            if (intUpdates > 0)
            {
                _UpdateOrdinals(intFirst);

                // Fire reset
                OnColumnChange(Events.ColumnChangeType.Reset, -1);
            }
            return intUpdates;
        }

        public Column AddNextName(string strName)
        {
            CheckEdit();
            // Passing true lets the requested name be used unchanged when it is free.
            Column colNew = new Column(this, _FindNextName(strName, true), TextType.Text);
            _Add(colNew);
            return colNew;
        }

        public Column AddNextName(string strName, Column colCopy)
        {
            CheckEdit();
            Column colNew = new Column(this, _FindNextName(strName, true), colCopy);
            _Add(colNew);
            return colNew;
        }

        public Column InsertCopy(int index, IColumnEx colCopy)
        {
            CheckEdit();
            // The index must be from 0 to Count, as List.Insert requires.
            Column colNew = new Column(this, colCopy, false);
            _Insert(index, colNew);
            return colNew;
        }

        public Column Insert(int index, string strName, TextType ctType)
        {
            CheckEdit();
            Column colNew = new Column(this, strName, ctType);
            _Insert(index, colNew);
            return colNew;
        }

        public Column Insert(int index, string strName, Type typeSystem)
        {
            CheckEdit();
            Column colNew = new Column(this, strName, typeSystem);
            _Insert(index, colNew);
            return colNew;
        }

        public Column Insert(int index, string strName, Column colCopy)
        {
            CheckEdit();
            Column colNew = new Column(this, strName, colCopy);
            _Insert(index, colNew);
            return colNew;
        }

        public Column InsertNextName(int index, string strName)
        {
            CheckEdit();
            Column colNew = new Column(this, _FindNextName(strName, true), TextType.Text);
            _Insert(index, colNew);
            return colNew;
        }

        public Column InsertNextName(int index, string strName, Column colCopy)
        {
            CheckEdit();
            Column colNew = new Column(this, _FindNextName(strName, true), colCopy);
            _Insert(index, colNew);
            return colNew;
        }

        public void Remove(Column value)
        {
            CheckEdit();
            // The column is located through the ID index, and an unknown column throws
            // IndexOutOfRangeException.
            int nCol = _riIndex.GetIndex(value);
            if (nCol != -1)
            {
                // Fire removing event
                Column column = _lstColumns[nCol];
                // Removing is raised while the column is still in place, then the index, list,
                // Parent and ordinals are updated. Removed reports the old position.
                OnColumnChange(ColumnChangeType.Removing, nCol);
                _riIndex.Remove(value);
                _lstColumns.RemoveAt(nCol);
                column.Parent = null;
                _UpdateOrdinals(nCol);
                // Fire removed event
                OnColumnChange(ColumnChangeType.Removed, nCol);
            }
            else
                throw new IndexOutOfRangeException("Remove column: '" + value.ID.ToString() + "' not found.");
        }

        public void RemoveAt(int index)
        {
            CheckEdit();
            // Fire removing event
            Column column = _lstColumns[index];
            OnColumnChange(ColumnChangeType.Removing, index);
            _lstColumns.RemoveAt(index);
            column.Parent = null;
            _riIndex.Remove(column);
            _UpdateOrdinals(index);
            // Fire removed event
            OnColumnChange(ColumnChangeType.Removed, index);
        }

        public void Clear()
        {
            CheckEdit();
            // An empty collection raises no events.
            if (_lstColumns.Count > 0)
            {
                // Fire reseting
                OnColumnChange(ColumnChangeType.Reseting, -1);
                // Each column's Parent is cleared before the list is emptied. Rebuild then makes
                // the index match the empty list.
                foreach (Column column in _lstColumns)
                    column.Parent = null;
                _lstColumns.Clear();
                // Rebuild the ID index
                _riIndex.Rebuild();

                // Fire reset
                OnColumnChange(ColumnChangeType.Reset, -1);
            }
        }

        public Column FindAdd(string strName)
        {
            // CheckEdit runs only when the column has to be created, so existing columns can be
            // found in a read-only collection.
            int intCol = this.IndexOf(strName);
            if (intCol != -1)
                return _lstColumns[intCol];
            else
            {
                // Need to create it
                CheckEdit();
                Column colNew = new Column(this, strName, TextType.Text);
                _Add(colNew);
                return colNew;
            }
        }

        public int IndexOf(Column value)
        {
            return _riIndex.GetIndex(value);
        }

        public int IndexOf(string strName)
        {
            // The search is case-insensitive, returns the first match and does the same search as
            // FindByName.
            for (int intSearch = 0; intSearch < _lstColumns.Count; intSearch++)
                if (string.Compare(_lstColumns[intSearch].Name, strName, StringComparison.OrdinalIgnoreCase) == 0)
                    return intSearch;
            return -1;
        }

        public bool Contains(string strName)
        {
            return (this.IndexOf(strName) != -1);
        }

        public bool Contains(Column value)
        {
            return _riIndex.Contains(value);
        }

        public string MakeNewName(string strName)
        {
            // Returns a free name without adding a column.
            return _FindNextName(strName, true);
        }

        public Column FindID(uint uintID)
        {
            // AddSync treats a null result as meaning the ID is not present.
            return _riIndex[uintID];
        }

        public int FindByName(string strName)
        {
            for (int nVisPos = 0; nVisPos < _lstColumns.Count; nVisPos++)
                if (string.Compare(strName, this[nVisPos].Name, StringComparison.OrdinalIgnoreCase) == 0)
                    return nVisPos;
            return -1; // Not Found
        }

        public ulong[] GetColumnIDs()
        {
            // IDs are widened to ulong and listed in column order.
            ulong[] auintIDs = new ulong[_lstColumns.Count];
            for (int intCol = 0; intCol < _lstColumns.Count; intCol++)
                auintIDs[intCol] = _lstColumns[intCol].ID;
            return auintIDs;
        }

        public bool CheckColumnMappings(ulong[] auintSourceIDs)
        {
            // Order is ignored. With IDs [3,5] here, a source of [5,3] passes, while [3,3] fails
            // because 5 is missing.
            if (_lstColumns.Count != auintSourceIDs.Length)
                return false;
            for (int nTargetColumn = 0; nTargetColumn < _lstColumns.Count; nTargetColumn++)
                if (Array.IndexOf(auintSourceIDs, _lstColumns[nTargetColumn].ID) == -1)
                    return false;
            return true;
        }

        public bool CheckColumnsExist(string[] astrSourceNames)
        {
            // Unlike the case-insensitive lookups elsewhere, Array.IndexOf compares names exactly.
            if (_lstColumns.Count != astrSourceNames.Length)
                return false;
            for (int nTargetColumn = 0; nTargetColumn < _lstColumns.Count; nTargetColumn++)
                if (Array.IndexOf(astrSourceNames, _lstColumns[nTargetColumn].Name) == -1)
                    return false;
            return true;
        }

        public int[] CreateColumnMappings(ulong[] auintSourceIDs)
        {
            // Each entry holds this column's position in the source, or -1 when it is absent. With
            // IDs [7,8] here and a source of [9,7], the result is [1,-1].
            int[] anMapping = new int[_lstColumns.Count];
            for (int nTargetColumn = 0; nTargetColumn < _lstColumns.Count; nTargetColumn++)
                anMapping[nTargetColumn] = Array.IndexOf(auintSourceIDs, _lstColumns[nTargetColumn].ID);
            return anMapping;
        }

        #endregion

        #region IEnumerable Members

        public System.Collections.IEnumerator GetEnumerator()
        {
            // Both enumerators walk the live list, so adding or removing columns during
            // enumeration makes List<T> throw.
            return _lstColumns.GetEnumerator();
        }

        IEnumerator<Column> IEnumerable<Column>.GetEnumerator()
        {
            return _lstColumns.GetEnumerator();
        }

        #endregion

        public IEnumerable<Column> Matching(string columnName)
        {
            // The search is lazy and case-insensitive, and it yields every column with the name,
            // not just the first.
            foreach (Column column in _lstColumns)
                if (string.Compare(column.Name, columnName, StringComparison.OrdinalIgnoreCase) == 0)
                    yield return column;
        }

        #region Events

        private EventHandler _eventEditStarted;

        public event EventHandler EditStarted
        {
            add { _eventEditStarted += value; }
            remove { _eventEditStarted -= value; }
        }

        protected internal virtual void OnEditStarted()
        {
            // The delegate is copied to a local before the null check and call.
            EventHandler eventHandler = _eventEditStarted;
            eventHandler?.Invoke(this, EventArgs.Empty);
        }

        private EventHandler _eventEditCompleted;

        public event EventHandler EditCompleted
        {
            add { _eventEditCompleted += value; }
            remove { _eventEditCompleted -= value; }
        }

        public bool HoldEvents
        {
            get { return _holdColumnsChange.HoldCount > 0; }
            set
            {
                // Setting true adds a hold and setting false releases one. When Release reports
                // true, a single Reset is raised in place of the events that were suppressed.
                if (value)
                    _holdColumnsChange.Hold();
                else
                {
                    if (_holdColumnsChange.Release())
                        OnColumnChange(ColumnChangeType.Reset, -1);
                }
            }
        }

        /// <summary>
        /// Gets or sets the policy that names empty Columns.
        /// </summary>
        public IEmptyColumnNamePolicy DisplayNamePolicy
        {
            get { return _columnDisplayNamePolicy; }
            set { _columnDisplayNamePolicy = value; }
        }

        protected internal virtual void OnEditCompleted()
        {
            EventHandler eventHandler = _eventEditCompleted;
            if (eventHandler != null)
                eventHandler(this, EventArgs.Empty);
        }

        protected internal virtual void OnColumnChange(ColumnChangeType lctChange, int nIndex)
        {
            // Suppressed events are not counted in ChangeCount.
            if (!_holdColumnsChange.EventTest())
                return;
            _intChangeCount++;
            _evtColumnChange?.Invoke(this, new ColumnChangeEventArgs(lctChange, nIndex));
        }

        /// <summary>
        /// This overload carries the old position for Moved events.
        /// </summary>
        protected internal virtual void OnColumnChange(ColumnChangeType lctChange, int nIndex, int oldIndex)
        {
            if (!_holdColumnsChange.EventTest())
                return;
            _intChangeCount++;
            _evtColumnChange?.Invoke(this, new ColumnChangeEventArgs(lctChange, nIndex, oldIndex));
        }

        private event ColumnChangeEventHandler _evtColumnChange;

        public event ColumnChangeEventHandler ColumnChange
        {
            add { _evtColumnChange += value; }
            remove { _evtColumnChange -= value; }
        }
        #endregion

        #region Internal Members

        internal void AlignOrder(IIdenifiableCollection<uint, Column> idrcSource)
        {
            // The list is sorted by the source's ID order, then ordinals are renumbered and the
            // index is rebuilt to match the new positions.
            IDIndexComparer32<Column> icdComparer = new IDIndexComparer32<Column>(idrcSource);
            _lstColumns.Sort(icdComparer);
            _UpdateOrdinals(0);
            _riIndex.Rebuild();
        }

        internal bool IsDifferent(IColumnCollection ccCompare)
        {
            // The comparison is by position, so the same columns in another order count as
            // different.
            if (ccCompare.Count != this.Count)
                return true;
            for (int intCol = 0; intCol < this.Count; intCol++)
                if (this[intCol].IsDifferent(ccCompare[intCol]))
                    return true;
            return false;
        }

        public void SetFrom(IColumnCollection rcSource)
        {
            CheckEdit();
            Column col, colCurrent;

            // Existing Column objects are kept by ID and updated in place rather than replaced.
            // ToDictionary throws if two columns share an ID.
            Dictionary<uint, Column> dicById = _lstColumns.ToDictionary(column => column.ID);

            // Fire reseting
            OnColumnChange(Events.ColumnChangeType.Reseting, -1);

            // After the loop the list holds exactly the source's columns in source order, so
            // columns missing from the source are dropped.
            _lstColumns.Clear();

            for (int nColumn = 0; nColumn < rcSource.Count; nColumn++)
            {
                col = rcSource[nColumn];
                if (dicById.TryGetValue(col.ID, out colCurrent))
                    colCurrent.UpdateColumn(col);
                else
                    colCurrent = new Column(this, col, false);
                _lstColumns.Add(colCurrent);
            }
            _UpdateOrdinals(0);
            _riIndex.Rebuild();

            // Fire reset
            OnColumnChange(Events.ColumnChangeType.Reset, -1);
        }

        public void TrimIDs()
        {
            // Takes the largest current ID, or 0 when the collection is empty, resets the factory
            // and syncs it back to that value.
            uint intTargetID = 0;
            for (int intCol = 0; intCol < _lstColumns.Count; intCol++)
                intTargetID = Math.Max(intTargetID, _lstColumns[intCol].ID);
            _idFactory.Reset();
            _idFactory.SyncColumnID(intTargetID);
        }

        internal string ColumnDisplayName(Column column)
        {
            // A null policy, such as after deserialization, falls back to the stored name.
            if (_columnDisplayNamePolicy != null)
                return _columnDisplayNamePolicy.DisplayName(column);
            return column.Name;
        }

        internal void UpdateOwner(ICellStore csOwner)
        {
            _csOwner = csOwner;
            // The existing factory is kept when the new owner is null or has none, and a new
            // factory is made only when both are missing.
            _idFactory = _csOwner?.IDFactory ?? _idFactory ?? new IDFactory();
            _riIndex.UpdateSource(_lstColumns, false);
            _UpdateOrdinals(0);
        }

        internal void Detatch()
        {
            // Only the owner is cleared, which makes CanEdit return true from then on.
            _csOwner = null;
        }

        internal void CheckEdit()
        {
            if (!CanEdit())
                throw new ReadOnlyException("Column collection is read only.");
        }

        internal void FireChanged(int intColumn)
        {
            OnColumnChange(ColumnChangeType.Changed, intColumn);
        }

        /// <summary>
        /// Move the givin Column to the givin position
        /// </summary>
        /// <param name="cvMove"></param>
        /// <param name="nNewPos"></param>
        /// <returns></returns>
        internal bool MoveTo(Column cvMove, int nNewPos)
        {
            CheckEdit();
            // List.IndexOf returns -1 for a column not in this collection, and _MoveIndex then
            // rejects the move.
            int nOldPos = _lstColumns.IndexOf(cvMove);

            if (_MoveIndex(nOldPos, nNewPos))
            {
                OnColumnChange(ColumnChangeType.Moved, nNewPos, nOldPos);
                return true;
            }
            return false;
        }

        internal bool MoveOffset(Column cvMove, int nAmount)
        {
            CheckEdit();
            int nOldPos = _lstColumns.IndexOf(cvMove);
            // The offset is relative: a column at 2 with nAmount -1 moves to 1. A target outside
            // the list returns false without moving.
            int nNewPos = nOldPos + nAmount;

            if (_MoveIndex(nOldPos, nNewPos))
            {
                OnColumnChange(ColumnChangeType.Moved, nNewPos, nOldPos);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Moves the column at one position to another, shifting the columns in between
        /// </summary>
        /// <param name="nOldPos"></param>
        /// <param name="nNewPos"></param>
        /// <returns></returns>
        internal bool _MoveIndex(int nOldPos, int nNewPos)
        {
            // A move to the same position or an out-of-range position does nothing and returns
            // false.
            if (nOldPos == nNewPos)
                return false;
            if ((nOldPos < 0) || (nOldPos >= _lstColumns.Count))
                return false;
            if ((nNewPos < 0) || (nNewPos >= _lstColumns.Count))
                return false;

            Column col = _lstColumns[nOldPos];
            // The column leaves the index before the shift and rejoins at its new position. For
            // example, moving 0 to 2 in A B C D gives B C A D, and renumbering starts at 0.
            _riIndex.Remove(col);
            if (nOldPos < nNewPos)
            {
                for (int nShift = nOldPos; nShift < nNewPos; nShift++)
                    _lstColumns[nShift] = _lstColumns[nShift + 1];
            }
            else
            {
                for (int nShift = nOldPos; nShift > nNewPos; nShift--)
                    _lstColumns[nShift] = _lstColumns[nShift - 1];
            }
            _lstColumns[nNewPos] = col;
            _riIndex.Add(col, nNewPos);
            _UpdateOrdinals(Math.Min(nOldPos, nNewPos));
            return true;
        }

        /// <summary>
        /// This will search through all valid indexes, and finds the first match and tries again, until one is not found, meaning that it just found the next posible name
        /// </summary>
        /// <param name="strName"></param>
        /// <param name="bTryOrigional"></param>
        /// <returns></returns>
        private string _FindNextName(string strName, bool bTryOrigional)
        {
            // The name first goes through ColumnHelper.CleanNameSpace. With bTryOrigional true the
            // name itself is tried, then "name 02", "name 03" and so on. If "Total" and "Total 02"
            // exist, the result is "Total 03". With false the first try is "name 01".
            strName = ColumnHelper.CleanNameSpace(strName, 3);
            string newName;
            int nTag;
            if (bTryOrigional)
            {
                nTag = 2;
                newName = strName;
            }
            else
            {
                nTag = 1;
                newName = string.Format("{0} {1:00}", strName, nTag++);
            }
            // Contains is case-insensitive, so "total" also blocks "Total".
            while (this.Contains(newName))
                newName = string.Format("{0} {1:00}", strName, nTag++);
            return newName;
        }

        private int _Add(Column value)
        {
            // The duplicate check uses the ID index, so it rejects the same column object, not the
            // same name.
            if (this.Contains(value))
                throw new ArgumentException("Column already exists in the ColumnCollection", "Column");
            int nPos = _lstColumns.Count;
            _lstColumns.Add(value);
            _riIndex.Add(value, nPos);
            // Only the new last column needs its ordinal set.
            _UpdateOrdinals(nPos);
            // Fire added event
            OnColumnChange(ColumnChangeType.Added, nPos);
            return nPos;
        }

        private void _Insert(int index, Column value)
        {
            // Renumbering starts at the insert point, because every later column shifts by one.
            if (this.Contains(value))
                throw new ArgumentException("Column already exists in the ColumnCollection", "Column");
            _lstColumns.Insert(index, value);
            _riIndex.Add(value, index);
            _UpdateOrdinals(index);
            // Fire added event
            OnColumnChange(ColumnChangeType.Added, index);
        }

        private void _UpdateOrdinals(int intStart)
        {
            Column col;
            uint intMaxColumnID = 0;
            // Renumbering only covers positions from intStart onward. The largest ID seen in that
            // range goes to the factory's SyncColumnID.
            for (int intSearch = intStart; intSearch < _lstColumns.Count; intSearch++)
            {
                col = _lstColumns[intSearch];
                col.Ordinal = intSearch;
                intMaxColumnID = Math.Max(intMaxColumnID, col.ID);
            }
            _idFactory.SyncColumnID(intMaxColumnID);
        }
        #endregion
    }
}
