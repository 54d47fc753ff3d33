using WelmeLio.Core.Architecture;
using WelmeLio.Core.Collections.IDCollection;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.DynamicTable.Events;
using WelmeLio.Core.DynamicTable.Interfaces;
using WelmeLio.Core.DynamicTable.ReportSource.RowManipulation;
using WelmeLio.Core.DynamicTable.ReportSource.Shared;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace WelmeLio.Core.DynamicTable.ReportSource.Views
{
    /// <summary>
    /// rows are sorted based on column ID's.
    /// in a view, columns have names, display order,
    /// size data, and auto calc defininitions
    /// the right click menu only interfaces with the view
    /// not with the original column.
    /// </summary>
    public class RowPresentation :
        IRowCollection
    {
        private bool _bDisposed;

        #region Fields (9) 

        private readonly View _viewOwner;

        private readonly IDIndex64<Row> _riIndex;
        private readonly List<Row> _lstEntries = new List<Row>();
        private RowSort _rowSort = RowSort.Empty;
        private RowSort _lastRowSort = RowSort.Empty;

        private bool _bHoldSortRows;
        private bool _bSortRows;

        private int _intPositionTarget = -1;
        private int _intPositionAdded = -1;

        private bool _bHoldEvents;

        #endregion Fields 

        #region Constructors (1) 

        internal RowPresentation(View viewOwner)
        {
            _viewOwner = viewOwner;
            _riIndex = new IDIndex64<Row>(_lstEntries);
        }
        #endregion Constructors 

        #region Destructors (1) 

        ~RowPresentation()
        {
            Dispose(false);
        }

        #endregion Destructors 

        #region Properties (8) 

        /// <summary>
        /// the view that owns these rows
        /// </summary>
        public View View
        {
            get { return _viewOwner; }
        }

        /// <summary>
        /// current number of rows in the source
        /// </summary>
        public int Count
        {
            get { return _lstEntries.Count; }
        }

        /// <summary>
        /// how this is to be sorted
        /// if changed, the rows need to be resorted
        /// but not necessarilly now
        /// until they are accessed, because the 
        /// sort could change again
        /// </summary>
        public RowSort Sort
        {
            get { return _rowSort; }
            set
            {
                // Assigning an equal sort does nothing and raises no event, so callers can set the
                // same sort repeatedly without forcing a re-sort.
                if(!Equals(_rowSort, value))
                {
                    _rowSort = value;
                    // LastSort keeps the most recent non-empty sort, so clearing the sort to Empty
                    // still leaves the previous criteria available.
                    if(_rowSort != RowSort.Empty && _rowSort != _lastRowSort)
                        _lastRowSort = _rowSort;
                    // The rows are only flagged for sorting here; the sort itself runs on the next
                    // indexer or enumerator access. While HoldSort is set, the flag is cleared
                    // instead, so a sort changed during a hold is not applied on access.
                    _bSortRows = !_bHoldSortRows;
                    OnRowSortChanged();
                }
            }
        }

        /// <summary>
        /// last 
        /// </summary>
        public RowSort LastSort
        {
            get { return _lastRowSort; }
        }

        /// <summary>
        /// sometimes its better to hold off sorting the rows until 
        /// later rather than continually sorting it.
        /// for example when using the block function
        /// </summary>
        public bool HoldSort
        {
            get { return _bHoldSortRows; }
            set
            {
                if(!Equals( _bHoldSortRows ,value))
                {
                    _bHoldSortRows = value;
                }
            }
        }

        #endregion Properties 

        #region Implemented Interfaces (1) 

        #region IEnumerable<Row>

        /// <summary>
        /// point index direct to the row
        /// items, if is sorted this will return the sorted
        /// items
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public Row this[int index]
        {
            get
            {
                _CheckSort();
                return _lstEntries[index];
            }
        }

        public IEnumerator GetEnumerator()
        {
            _CheckSort();
            return _lstEntries.GetEnumerator();
        }

        #endregion



        IEnumerator<Row> IEnumerable<Row>.GetEnumerator()
        {
            _CheckSort();
            return _lstEntries.GetEnumerator();
        }

        #endregion Implemented Interfaces 

        #region Methods (28) 

        // Public Methods (20) 

        /// <summary>
        /// add a new row they way the source was originally 
        /// created
        /// </summary>
        /// <returns></returns>
        public Row AddNew()
        {
            Row rowNew = _viewOwner.Source.CreateRow();
            Add(rowNew);
            return rowNew;
        }

        /// <summary>
        /// Add an existing row, ignoring the column order
        /// of the data
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public int Add(Row value)
        {
            // Add does not insert into this list directly. It records the wanted position and
            // hands the row to the source, and the source's row collection is expected to call
            // back into _Add, which reads _intPositionTarget and sets _intPositionAdded.
            _intPositionTarget = _lstEntries.Count;
            _viewOwner.Source.Rows.Add(value);
            // This returns the position that _Add recorded during the call above. If the source
            // never calls back, it is whatever the last add left behind.
            return _intPositionAdded;
        }

        /// <summary>
        /// insert a new row at a certain point
        /// origionally created
        /// </summary>
        /// <param name="nIndex"></param>
        /// <returns></returns>
        public Row InsertNew(int nIndex)
        {
            Row rowNew = _viewOwner.Source.CreateRow();
            Insert(nIndex, rowNew);
            return rowNew;
        }

        /// <summary>
        /// insert a row at the specific location
        /// if index mathces current col count then the column
        /// will be appended
        /// </summary>
        /// <param name="nIndex"></param>
        /// <param name="value"></param>
        public int Insert(int nIndex, Row value)
        {
            _intPositionTarget = nIndex;
            _viewOwner.Source.Rows.Insert(nIndex, value);
            return _intPositionAdded;
        }

        /// <summary>
        /// insert a new row at a certain point
        /// origionally created
        /// </summary>
        /// <param name="nIndex"></param>
        /// <returns></returns>
        public int InsertNew(int nIndex, int intCount)
        {
            // Each new row is inserted at the same index, so later rows push earlier ones down.
            // Inserting 3 rows at index 5 leaves the last one created at 5 and the first at 7.
            for(;intCount > 0; intCount--)
            {
                Row rowNew = _viewOwner.Source.CreateRow();
                _intPositionTarget = nIndex;
                _viewOwner.Source.Rows.Insert(nIndex, rowNew);
            }
            return _intPositionAdded;
        }

        /// <summary>
        /// copy a row, place it somwhere else, defaults are setup for 
        /// you with a replace
        /// </summary>
        /// <param name="nSourceIndex"></param>
        /// <param name="nTargetIndex"></param>
        public int InsertCopy(int nSourceIndex, int nTargetIndex, int intCount)
        {
            Row rowNew;
            int nSource;
            int nTarget;

            // When the target is at or before the source, each inserted copy shifts the source
            // rows down by one, so the source index is advanced to keep reading the intended row.
            // For example, copying rows 4 and 5 to index 2 reads row 4, then row 6, which is the
            // old row 5.
            bool bIncSource = nTargetIndex <= nSourceIndex;
            for(int intLoop = 0; intLoop < intCount; intLoop++)
            {
                nSource = nSourceIndex + intLoop;
                nTarget = nTargetIndex + intLoop;

                // Source positions outside the list are skipped silently, so fewer than intCount
                // copies can be made.
                if(nSource >= 0 && nSource < _lstEntries.Count)
                {
                    rowNew = _viewOwner.Source.CreateRow(_lstEntries[nSource]);
                    _intPositionTarget = nTarget;
                    // The copy is inserted at nTarget in the source too, so the block keeps the
                    // same order there as in this view.
                    _viewOwner.Source.Rows.Insert(nTarget, rowNew);
                }

                if(bIncSource)
                    nSourceIndex++;
            }
            return _intPositionAdded;
        }

        /// <summary>
        /// The value to be removed
        /// </summary>
        /// <param name="value"></param>
        public void Remove(Row value)
        {
            _viewOwner.Source.Rows.Remove(value, true);
        }

        public void RemoveBlock(IEnumerable<Row> arowRemove)
        {
            _viewOwner.Source.Rows.RemoveBlock(arowRemove, true);
        }

        public void RemoveAt(int nIndex)
        {
            _viewOwner.Source.Rows.Remove(_lstEntries[nIndex], true);
        }

        /// <summary>
        /// move a block of rows
        /// </summary>
        /// <param name="rowCount"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        public BlockRef MoveBlock(BlockRef rowCount, int offset)
        {
            BlockRef colNew = null;

            //cleaninup source
            int lSource = _CleanBlockIndex(rowCount.Index, rowCount.Count);

            //cleanup move
            int lMove = _CleanBlockIndex(lSource + offset, rowCount.Count); 
            // A move that clamps back to the same start is a no-op and returns null. A block
            // longer than the list gives a negative start and is rejected.
            if(lSource != lMove && lSource > -1 && lMove > -1)
            {
                colNew = new BlockRef(lMove, rowCount.Count);
                OnBlockMove(BlockMoveEventType.Moving, lSource, rowCount.Count);

                List<Row> lstRange = _lstEntries.GetRange(lSource, rowCount.Count);
                _lstEntries.RemoveRange(lSource, rowCount.Count);
                _lstEntries.InsertRange(lMove, lstRange);
                // Only positions from the lower of the two starts onward change, so the index is
                // marked dirty from there.
                _riIndex.MarkChange(Math.Min(lSource, lMove));


                // A manual move breaks any sort order, so the sort is dropped without raising
                // RowSortChanged.
                _rowSort = RowSort.Empty;

                OnBlockMove(BlockMoveEventType.Moved, lMove, rowCount.Count);
            }
            return colNew;
        }

        /// <summary>
        /// clear rows,  this doesn't remove
        /// how to sort, when you again start adding the
        /// rows they will again be sorted
        /// </summary>
        public void Clear()
        {
            // The sort field is reset without raising RowSortChanged, before the source clears the
            // rows.
            _rowSort = RowSort.Empty;
            _viewOwner.Source.Rows.Clear();
        }

        /// <summary>
        /// get the index of the row in the collection
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public int IndexOf(Row value)
        {
            return _riIndex.GetIndex(value);
        }

        /// <summary>
        /// does a column id exist in the collection
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool Contains(Row value)
        {
            return _riIndex.Contains(value);
        }

        /// <summary>
        /// gets the index of the supplied row object
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public int GetIndex(Row value)
        {
            return _riIndex.GetIndex(value);
        }

        /// <summary>
        /// get an index by id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public int GetIndexByID(ulong id)
        {
            return _riIndex.GetIndexByID(id);
        }

        /// <summary>
        /// is an index in range
        /// </summary>
        /// <param name="intIndex"></param>
        /// <returns></returns>
        public bool IsIndexInRange(int intIndex)
        {
            return intIndex >= 0 && intIndex < _lstEntries.Count;
        }

        /// <summary>
        /// get a copy of the row order so that it can be stored
        /// and then changed back
        /// </summary>
        /// <returns></returns>
        public IDIndexStatic64<Row> GetRowOrder()
        {
            // This snapshot of the current row order can later be passed to ApplyRowOrder to
            // restore it.
            return new IDIndexStatic64<Row>(_lstEntries);
        }

        /// <summary>
        /// apply a row sort, used after filter has been applied
        /// </summary>
        /// <param name="idrcSource"></param>
        /// <param name="rowSort"></param>
        public void ApplyRowOrder(IDIndexStatic64<Row> idrcSource, RowSort rowSort)
        {
            IDIndexComparer64<Row> rcComparer = new IDIndexComparer64<Row>(idrcSource);
            // Rows are reordered to match the snapshot, and the index is rebuilt because every
            // position may have moved. A null rowSort leaves the current sort as it is.
            _lstEntries.Sort(rcComparer);
            _riIndex.Rebuild();
            if(rowSort != null)
                this._rowSort = rowSort;
        }

        /// <summary>
        /// put them back to the way they are in the source
        /// </summary>
        public void ApplyOrigionalRowOrder()
        {
            IDIndexComparer64<Row> rcComparer = new IDIndexComparer64<Row>(_viewOwner.Source.Rows);
            // This sorts by position in the source and rebuilds the index, but does not clear the
            // pending-sort flag.
            _lstEntries.Sort(rcComparer);
            _riIndex.Rebuild();
        }

        // Internal Methods (4) 

        /// <summary>
        /// Called when a view is cloned
        /// </summary>
        /// <param name="idrcSource"></param>
        internal void AlignOrder(IIdenifiableCollection<ulong, Row> idrcSource)
        {
            IDIndexComparer64<Row> icmpParent = new IDIndexComparer64<Row>(idrcSource);
            _lstEntries.Sort(icmpParent);
            _riIndex.Rebuild();
        }

        /// <summary>
        /// if the column is in the sort criteria remove it
        /// </summary>
        /// <param name="colRemove"></param>
        internal void ColumnDeleted(Column colRemove)
        {
            // Both the current and the last sort lose the deleted column, so neither can later
            // sort by a column that no longer exists.
            _rowSort -= colRemove;
            _lastRowSort -= colRemove;
        }

        /// <summary>
        /// columns cleared
        /// </summary>
        internal void ColumnsCleared()
        {
            _rowSort = RowSort.Empty;
            _lastRowSort = RowSort.Empty;
        }

        // Internal Methods (7) 

        internal int _Add(Row value)
        {
            // During an undo the row goes back to where the current sort, or else the source
            // order, would place it. BinarySearch returns the complement of the insertion point
            // when there is no match, so ~ turns that back into an index.
            if(_viewOwner.Source.ReversingChanges)
            {
                IComparer<Row> rcRow = _rowSort;
                if(_rowSort.IsEmpty())
                    rcRow = new IDIndexComparer64<Row>(_viewOwner.Source.Rows);

                _intPositionTarget = _lstEntries.BinarySearch(value, rcRow);

                if(_intPositionTarget < 0)
                    _intPositionTarget = ~_intPositionTarget;
            }
            else
            {
                //otherwise whatever has been removed, defeats 
                //the purpose of undoing the action
                _rowSort = RowSort.Empty;
            }

            // The clamp keeps the target between -1 and Count. A value of -1, the initial target,
            // means append at the end.
            _intPositionTarget = _CleanIndex(_intPositionTarget);

            if(_intPositionTarget != -1)
            {
                _intPositionAdded = _intPositionTarget;
                OnRowChange(RowChangeType.Adding, value, _intPositionAdded);
                _lstEntries.Insert(_intPositionAdded, value);
            }
            else
            {
                _intPositionAdded = _lstEntries.Count;
                OnRowChange(RowChangeType.Adding, value, _intPositionAdded);
                _lstEntries.Add(value);
            }
            // The index must learn the new position only after the list insert, before Added is
            // raised, so handlers see consistent lookups.
            _riIndex.Add(value, _intPositionAdded);

            // The target moves one past the row just added, so consecutive adds with no new target
            // land in sequence.
            _intPositionTarget = _intPositionAdded + 1;
            OnRowChange(RowChangeType.Added, value, _intPositionAdded);
            return _intPositionAdded;
        }

        internal void _Remove(Row value)
        {
            int nIndex = _riIndex.GetIndex(value);

            if(nIndex >= 0)
            {
                // Removing is raised while the row is still present, so handlers can read it at
                // nIndex.
                OnRowChange(RowChangeType.Removing, value, nIndex);
                _riIndex.Remove(value);
                _lstEntries.RemoveAt(nIndex);
                _intPositionTarget = nIndex;
                OnRowChange(RowChangeType.Removed, value, nIndex);
            }
        }

        /// <summary>
        /// remove a block of rows
        /// </summary>
        /// <param name="arowRemove"></param>
        internal void _RemoveBlock(IEnumerable<Row> arowRemove)
        {
            OnRowBlockChange(RowBlockChangeType.Removing, arowRemove);
            // The positions are removed one by one in the order the index returns them. The loop
            // is only correct if that order keeps later positions valid, for example highest
            // first.
            List<int> alstPos = _riIndex.RemoveBlock(arowRemove.Select(r => r.ID));
            for(int intLoop = 0; intLoop < alstPos.Count; intLoop++)
            {
                int intItem = alstPos[intLoop];
                _intPositionTarget = intItem;
                _lstEntries.RemoveAt(intItem);
            }
            OnRowBlockChange(RowBlockChangeType.Removed, arowRemove);
        }

        internal void _RemoveAt(int nIndex)
        {
            Row rowItem = _lstEntries[nIndex];
            OnRowChange(RowChangeType.Removing, rowItem, nIndex);
            _riIndex.Remove(_lstEntries[nIndex]);
            _lstEntries.RemoveAt(nIndex);
            _intPositionTarget = nIndex;
            OnRowChange(RowChangeType.Removed, rowItem, nIndex);
        }

        internal void _Clear(bool bFire)
        {
            if(bFire)
            {
                // Both Clearing and Cleared pass a null row and index -1, so handlers must not
                // dereference the row for these types.
                OnRowChange(RowChangeType.Clearing, null, -1);
            }

            _lstEntries.Clear();
            _riIndex.Rebuild();
            _intPositionTarget = -1;
            if(bFire)
            {
                OnRowChange(RowChangeType.Cleared, null, -1);
            }
        }

        internal void _Update(ulong ulngRowID)
        {
            int nIndex = _riIndex.GetIndexByID(ulngRowID);
            if(nIndex >= 0)
                OnRowChange(RowChangeType.Updated, _lstEntries[nIndex], nIndex);
        }

        internal bool _Contains(Row value)
        {
            return _riIndex.Contains(value);
        }

        #region EVENT: RowChange 

        private event RowChangeEventHandler _onRowChange;

        protected virtual void OnRowChange(
            RowChangeType lctChange,
            Row rowChange, int nIndex)
        {
            // While held, row change events are dropped, not queued. ReleaseEvents(true) sends a
            // single Reset so listeners can rebuild.
            if(_bHoldEvents)
                return;
     
            if(_onRowChange != null)
                _onRowChange(this, new RowChangeEventArgs(lctChange, rowChange, nIndex));
        }

        public event RowChangeEventHandler RowChange
        {
            add { _onRowChange += value; }
            remove { _onRowChange -= value; }
        }

        #endregion


        #region EVENT: BlockMove 

        private event BlockMoveEventEventHandler _evtBlockMove;

        protected internal virtual void OnBlockMove(
            BlockMoveEventType lctChange,
            int startIndex, int count)
        {
            // Block move, block change and sort events ignore HoldEvents and are always raised.
            if(_evtBlockMove != null)
                _evtBlockMove(this, new BlockMoveEventEventArgs(lctChange, startIndex, count));
        }

        public event BlockMoveEventEventHandler BlockMove
        {
            add { _evtBlockMove += value; }
            remove { _evtBlockMove -= value; }
        }
        #endregion

        #region EVENT: RowBlockChange 

        private event RowBlockChangeEventHandler _evtRowBlockChange;

        protected internal virtual void OnRowBlockChange(
            RowBlockChangeType lctChange, 
            IEnumerable<Row> arowChange)
        {
            if(_evtRowBlockChange != null)
                _evtRowBlockChange(this, new RowBlockChangeEventArgs(lctChange, arowChange));
        }

        public event RowBlockChangeEventHandler RowBlockChange
        {
            add { _evtRowBlockChange += value; }
            remove { _evtRowBlockChange -= value; }
        }
        #endregion

        #region EVENT: RowSortChanged 

        private event EventHandler _eventRowSortChanged;

        protected internal virtual void OnRowSortChanged()
        {
            if(_eventRowSortChanged != null)
                _eventRowSortChanged(this, EventArgs.Empty);
        }

        public event EventHandler RowSortChanged
        {
            add { _eventRowSortChanged += value; }
            remove { _eventRowSortChanged -= value; }
        }




        #endregion

        protected internal void HoldEvents()
        {
            _bHoldEvents = true;
        }


        protected internal void ReleaseEvents(bool bFireReset)
        {
            _bHoldEvents = false;
            if(bFireReset)
                OnRowChange(RowChangeType.Reset, null, -1);
        }



        // Private Methods (4) 

        /// <summary>
        /// clean up the position
        /// </summary>
        /// <param name="intIndex"></param>
        private int _CleanIndex(int intIndex)
        {
            // The result is clamped to the range -1 to Count, where -1 is the append marker used
            // by _Add and Count also appends.
            intIndex = Math.Max(-1, intIndex);
            intIndex = Math.Min(_lstEntries.Count, intIndex);
            return intIndex;
        }

        /// <summary>
        /// clean up the position
        /// </summary>
        /// <param name="intIndex"></param>
        private int _CleanBlockIndex(int intIndex, int rowCount)
        {
            intIndex = Math.Max(0, intIndex);
            // The upper bound is Count minus rowCount, so the block stays inside the list. If
            // rowCount exceeds Count, the result is negative.
            intIndex = Math.Min(_lstEntries.Count - rowCount , intIndex);
            return intIndex;
        }



        private void _CheckSort()
        {
            if(_bSortRows)
            {
                // The flag is cleared before sorting, so the accessors called during the sort do
                // not start another one.
                _bSortRows = false;
                if(_rowSort.Count > 0)
                {
                    _lstEntries.Sort(_rowSort);
                }
                else
                {
                    // An empty sort restores the source order instead of leaving the last sorted
                    // order in place.
                    ApplyOrigionalRowOrder();
                }
                _riIndex.Rebuild();
            }
        }

        #endregion Methods 

        #region IDisposeable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool bDisposing)
        {
            // Dispose only sets the flag. No member shown here calls _CheckDisposed.
            _bDisposed = true;
        }

        protected bool _Disposed
        {
            get { return _bDisposed; }
        }

        protected void _CheckDisposed()
        {
            if(_bDisposed)
                throw new ObjectDisposedException(GetType().Name);
        }

        #endregion
    }
}
