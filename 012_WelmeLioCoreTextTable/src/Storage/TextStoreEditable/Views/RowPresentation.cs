/*
 * Presents a view's rows as an ordered list with an ID index kept over the same list, and applies
 * its sort lazily. Public add, insert and remove calls do not change the list directly; they
 * record a target position and forward to the view's source collection, while the internal
 * underscore methods change the list and index and raise the row events. Sort settings only mark a
 * pending sort, which _CheckSort carries out the next time rows are read by position or
 * enumerated, or when ApplySort is called. _intPositionTarget and _intPositionAdded carry the
 * requested and actual positions between the public calls and _Add.
 */
using WelmeLio.Core.Collections;
using WelmeLio.Core.Collections.IDCollection;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Events;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Events;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.RowManipulation;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Shared;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Views
{
    //
    // Summary:
    //     Implements a strongly typed collection of Rows.Row objects as presented by a view.
    public class RowPresentation : IDisposable, IRowCollection, IEnumerable<Row>, IEnumerable, IIdenifiableCollection<ulong, Row>
    {
        #region Disposeable
        private bool _bDisposed = false;
        /// <summary>
        /// Calls Dispose(true) and then suppresses the finalizer; the finalizer calls
        /// Dispose(false) instead.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Nothing is released in either mode; the only effect is setting the flag that _Disposed
        /// and _CheckDisposed read.
        /// </summary>
        protected virtual void Dispose(bool bDisposing)
        {
            if (!_bDisposed)
            {
            }
            _bDisposed = true;
        }

        protected bool _Disposed { get { return _bDisposed; } }

        protected void _CheckDisposed()
        {
            if (_bDisposed)
                throw new ObjectDisposedException(this.GetType().Name);
        }

        ~RowPresentation()
        {
            Dispose(false);
        }
        #endregion

        private readonly View _viewOwner;

        /// <summary>
        /// Holds the rows in presented order; _CheckSort can replace this list with a new one, so
        /// references to it go stale after a sort.
        /// </summary>
        private List<Row> _lstEntries;
        /// <summary>
        /// ID index built over _lstEntries, which must be updated or rebuilt after every change to
        /// the list so position and ID lookups stay correct.
        /// </summary>
        private IDIndex64<Row> _riIndex;
        private RowSort _rowSort = RowSort.Empty;
        /// <summary>
        /// Keeps the most recent non-empty sort, so it survives when Sort is set back to empty.
        /// </summary>
        private RowSort _lastRowSort = RowSort.Empty;
        private bool _matchCaseSort = false;
        private bool _ignoreSymbolsSort = false;
        private CultureInfo _cultureInfoSort;

        /// <summary>
        /// While true, sort setting changes raise RowSortChanged but do not schedule a sort.
        /// </summary>
        private bool _bHoldSortRows = false;
        private bool _bSortRows = false;
        private bool _bHoldEvents = false;

        /// <summary>
        /// Position the next _Add should use; -1 or anything past the end means append. It is set
        /// by the public add and insert calls and advanced after each add.
        /// </summary>
        private int _intPositionTarget = -1;
        /// <summary>
        /// Position where the latest _Add placed its row; the public add and insert methods return
        /// it.
        /// </summary>
        private int _intPositionAdded = -1;

        internal RowPresentation(View viewOwner)
        {
            _viewOwner = viewOwner;
            _lstEntries = new List<Row>();
            _riIndex = new IDIndex64<Row>(_lstEntries);
        }

        public View View { get { return _viewOwner; } }
        public int Count { get { return _lstEntries.Count; } }

        public RowSort Sort
        {
            get { return _rowSort; }
            set
            {
                // A null sort is stored as RowSort.Empty, so _rowSort is never null.
                value = value ?? RowSort.Empty;
                if (!object.Equals(_rowSort, value))
                {
                    _rowSort = value;
                    // Only a non-empty sort is copied into _lastRowSort; clearing the sort leaves
                    // the previous one there.
                    if (_rowSort != RowSort.Empty)
                        if (_rowSort != _lastRowSort)
                            _lastRowSort = _rowSort;
                    // With HoldSort on, this also cancels a sort that was already pending; turning
                    // HoldSort off later does not schedule one, so ApplySort(true) or another
                    // setting change is needed.
                    _bSortRows = !_bHoldSortRows;
                    OnRowSortChanged();
                }
            }
        }

        public RowSort LastSort
        {
            get { return _lastRowSort; }
        }

        public bool MatchCaseSort
        {
            get { return _matchCaseSort; }
            set
            {
                if (!object.Equals(_matchCaseSort, value))
                {
                    _matchCaseSort = value;
                    _bSortRows = !_bHoldSortRows;
                    OnRowSortChanged();
                }
            }
        }

        public bool IgnoreSymbolsSort
        {
            get { return _ignoreSymbolsSort; }
            set
            {
                if (!object.Equals(_ignoreSymbolsSort, value))
                {
                    _ignoreSymbolsSort = value;
                    _bSortRows = !_bHoldSortRows;
                    OnRowSortChanged();
                }
            }
        }

        public CultureInfo SortRegion
        {
            get { return _cultureInfoSort; }
            set
            {
                if (!object.Equals(_cultureInfoSort, value))
                {
                    _cultureInfoSort = value;
                    _bSortRows = !_bHoldSortRows;
                    OnRowSortChanged();
                }
            }
        }

        public bool HoldSort
        {
            get { return _bHoldSortRows; }
            set
            {
                if (!object.Equals(_bHoldSortRows, value))
                {
                    _bHoldSortRows = value;
                }
            }
        }

        private event BlockMoveEventEventHandler _evtBlockMove;
        private event RowBlockChangeEventHandler _evtRowBlockChange;
        private event RowChangeEventHandler _onRowChange;
        private event EventHandler _eventRowSortChanged;

        //
        // Summary:
        //     Gets the Rows.Row at the specified index within the collection.
        //
        // Parameters:
        //   index:
        //     The zero-based index of the Rows.Row to get.
        //
        // Returns:
        //     The Rows.Row object at the specified index.
        public Row this[int index]
        {
            get
            {
                // Reading by position first carries out any pending sort, so a read can reorder
                // the list.
                _CheckSort(false);
                return _lstEntries[index];
            }
        }

        //
        // Summary:
        //     Returns an enumerator that can iterate through the Rows.Row objects.
        //
        // Returns:
        //     A System.Collections.Generic.IEnumerator<T> that represents the strongly typed
        //     collection of individual Rows.Row objects, which can be iterated manually
        //     or with the foreach statement.
        public IEnumerator GetEnumerator()
        {
            _CheckSort(false);
            return _lstEntries.GetEnumerator();
        }
        IEnumerator<Row> IEnumerable<Row>.GetEnumerator()
        {
            _CheckSort(false);
            return _lstEntries.GetEnumerator();
        }

        /// <summary>
        /// Creates the row through the source and adds it via Add, so it reaches this view through
        /// the source collection.
        /// </summary>
        public Row AddNew()
        {
            Row rowAdd = _viewOwner.Source.CreateRow();
            Add(rowAdd);
            return rowAdd;
        }

        public int Add(Row value)
        {
            // Requests an append; the return value is _intPositionAdded, which only _Add sets, so
            // it reflects this row only if _Add ran during the source call and otherwise holds the
            // position from an earlier add.
            _intPositionTarget = _lstEntries.Count;
            _viewOwner.Source.Rows.Add(value);
            return _intPositionAdded;
        }

        public Row InsertNew(int nIndex)
        {
            Row rowAdd = _viewOwner.Source.CreateRow();
            Insert(nIndex, rowAdd);
            return rowAdd;
        }

        public int Insert(int nIndex, Row value)
        {
            // The same index goes both to the source collection and into _intPositionTarget, where
            // _Add reads it as the position in this view.
            _intPositionTarget = nIndex;
            _viewOwner.Source.Rows.Insert(nIndex, value);
            return _intPositionAdded;
        }

        /// <summary>
        /// Creates intCount rows at consecutive positions nIndex, nIndex+1 and so on; with intCount
        /// of zero or less nothing is inserted and the previous _intPositionAdded is returned.
        /// </summary>
        public int InsertNew(int nIndex, int intCount)
        {
            for (int i = 0; i < intCount; i++)
            {
                int intIndex = nIndex + i;
                Row rowAdd = _viewOwner.Source.CreateRow();
                _intPositionTarget = intIndex;
                _viewOwner.Source.Rows.Insert(intIndex, rowAdd);
            }
            return _intPositionAdded;
        }

        public int InsertCopy(int nSourceIndex, int nTargetIndex, int intCount)
        {
            Row rowAdd;
            int intSourceIndex, intTargetIndex;
            // When the copies go in at or before the source block, each insert pushes the source
            // rows one place down, so the source start is advanced per copy. Example: source 5,
            // target 2, count 2: the first copy reads row 5; the second reads index 7, where the
            // original row 6 now sits, provided each insert lands in this list at its target.
            bool bUpdateSource = nTargetIndex <= nSourceIndex;
            for (int i = 0; i < intCount; i++)
            {
                intSourceIndex = nSourceIndex + i;
                intTargetIndex = nTargetIndex + i;
                // A source index outside the list is skipped without inserting, but the source
                // start is still advanced.
                if (intSourceIndex >= 0 && intSourceIndex < _lstEntries.Count)
                {
                    rowAdd = _viewOwner.Source.CreateRow(_lstEntries[intSourceIndex]);
                    _intPositionTarget = intTargetIndex;
                    _viewOwner.Source.Rows.Insert(intTargetIndex, rowAdd);
                }
                if (bUpdateSource)
                    nSourceIndex++;
            }
            return _intPositionAdded;
        }

        public void Remove(Row value)
        {
            _viewOwner.Source.Rows.Remove(value, true);
        }

        public void RemoveID(ulong rowID)
        {
            // An unknown ID gives null here and the call then does nothing.
            Row value = _riIndex[rowID];
            if (value == null)
                return;
            _viewOwner.Source.Rows.Remove(value, true);
        }

        public void RemoveBlock(IEnumerable<Row> arowRemove)
        {
            _viewOwner.Source.Rows.RemoveBlock(arowRemove, true);
        }

        public void RemoveAt(int nIndex)
        {
            // The row is taken by its position in this view, not in the source collection.
            _viewOwner.Source.Rows.Remove(_lstEntries[nIndex], true);
        }

        public BlockRef MoveBlock(BlockRef rowCount, int offset)
        {
            BlockRef blockRefNew = null;
            // Both the start and the target are clamped into 0 to Count minus the block size.
            // Example: 10 rows, block at 8 of 3 rows gives start 7; offset -5 gives target 2, so
            // rows 7 to 9 move to 2 to 4.
            int intIndexStart = _CleanBlockIndex(rowCount.Index, rowCount.Count);
            int intIndexTarget = _CleanBlockIndex(intIndexStart + offset, rowCount.Count);
            // Returns null when the clamped positions are equal, or when the block is longer than
            // the list, since then Count minus the block size is negative.
            if ((intIndexStart != intIndexTarget) && (intIndexStart > -1) && (intIndexTarget > -1))
            {
                blockRefNew = new BlockRef(intIndexTarget, rowCount.Count);
                OnBlockMove(BlockMoveEventType.Moving, intIndexStart, rowCount.Count);
                List<Row> boundRows = _lstEntries.GetRange(intIndexStart, rowCount.Count);
                _lstEntries.RemoveRange(intIndexStart, rowCount.Count);
                _lstEntries.InsertRange(intIndexTarget, boundRows);
                // Only positions from the lower of the two indexes onward change, so the index is
                // marked from there.
                _riIndex.MarkChange(Math.Min(intIndexStart, intIndexTarget));
                // A manual move breaks the sort order, so the sort is cleared here without raising
                // RowSortChanged and without changing LastSort.
                _rowSort = RowSort.Empty;
                OnBlockMove(BlockMoveEventType.Moved, intIndexTarget, rowCount.Count);
            }
            return blockRefNew;
        }

        public void Clear()
        {
            // The sort is cleared before the source is emptied.
            _rowSort = RowSort.Empty;
            _viewOwner.Source.Rows.Clear();
        }

        //
        // Summary:
        //     Returns the index of a particular Rows.Row in the collection.
        //
        // Parameters:
        //   value:
        //     The Rows.Row to locate in the collection.
        //
        // Returns:
        //     The zero-based index of the entry. This will be -1 if the entry isn't found.
        public int IndexOf(Row value)
        {
            return _riIndex.GetIndex(value);
        }

        //
        // Summary:
        //     Determines whether the collection contains a specific Rows.Row.
        //
        // Parameters:
        //   value:
        //     The Rows.Row to search for.
        //
        // Returns:
        //     true if the Rows.Row instance is in the collection; otherwise, false.
        public bool Contains(Row value)
        {
            return _riIndex.Contains(value);
        }

        public int GetIndex(Row value)
        {
            return _riIndex.GetIndex(value);
        }

        public int GetIndexByID(ulong id)
        {
            return _riIndex.GetIndexByID(id);
        }

        public bool ContainsID(ulong rowID)
        {
            return _riIndex.ContainsID(rowID);
        }

        public int FindIDIndex(ulong rowID)
        {
            return _riIndex.GetIndexByID(rowID);
        }

        public Row FindID(ulong rowID)
        {
            return _riIndex[rowID];
        }

        public void ApplySort(bool force)
        {
            _CheckSort(force);
        }

        /// <summary>
        /// Captures the current order as a static ID index, which ApplyRowOrder can later restore.
        /// </summary>
        public IDIndexStatic64<Row> GetRowOrder()
        {
            return new IDIndexStatic64<Row>(_lstEntries);
        }

        /// <summary>
        /// Reorders the list to match a captured order and rebuilds the index; a non-null rowSort
        /// is stored directly, without setting the pending flag or raising RowSortChanged.
        /// </summary>
        public void ApplyRowOrder(IDIndexStatic64<Row> idrcSource, RowSort rowSort)
        {
            IDIndexComparer64<Row> comparer = new IDIndexComparer64<Row>(idrcSource);
            _lstEntries.Sort(comparer);
            _riIndex.Rebuild();
            if (rowSort != null)
                _rowSort = rowSort;
        }

        /// <summary>
        /// Puts the rows back into the order of the source collection, which is also what
        /// _CheckSort uses when no sort columns are set.
        /// </summary>
        public void ApplyOrigionalRowOrder()
        {
            IDIndexComparer64<Row> comparer = new IDIndexComparer64<Row>(_viewOwner.Source.Rows);
            _lstEntries.Sort(comparer);
            _riIndex.Rebuild();
        }

        /// <summary>
        /// Same reordering as ApplyRowOrder, against any ID collection and without touching the
        /// sort.
        /// </summary>
        internal void AlignOrder(IIdenifiableCollection<ulong, Row> idrcSource)
        {
            IDIndexComparer64<Row> comparer = new IDIndexComparer64<Row>(idrcSource);
            _lstEntries.Sort(comparer);
            _riIndex.Rebuild();
        }

        /// <summary>
        /// Drops the deleted column from both the current and the remembered sort.
        /// </summary>
        internal void ColumnDeleted(Column colRemove)
        {
            _rowSort = _rowSort - colRemove;
            _lastRowSort = _lastRowSort - colRemove;
        }

        internal void ColumnsCleared()
        {
            _rowSort = RowSort.Empty;
            _lastRowSort = RowSort.Empty;
        }

        internal int _Add(Row value)
        {
            // While the source reverses changes, the row's position is found by binary search
            // under the current sort, or under the source order when the sort is empty. In any
            // other add the requested position is kept and the sort is cleared, since an inserted
            // row can break the order.
            if (_viewOwner.Source.ReversingChanges)
            {
                IComparer<Row> comparer = _rowSort.CreateExecuter(_matchCaseSort, _ignoreSymbolsSort, _cultureInfoSort);
                if (_rowSort.IsEmpty())
                    comparer = new IDIndexComparer64<Row>(_viewOwner.Source.Rows);

                _intPositionTarget = _lstEntries.BinarySearch(value, comparer);
                // BinarySearch returns the bitwise complement of the insertion point when the row
                // is not found; for example -3 becomes 2.
                if (_intPositionTarget < 0)
                    _intPositionTarget = ~_intPositionTarget;
            }
            else
                _rowSort = RowSort.Empty;
            // Clamps the target into -1 to Count; -1 falls through to the append branch below, and
            // a target past the end becomes Count, which also appends.
            _intPositionTarget = _CleanIndex(_intPositionTarget);

            if (_intPositionTarget != -1)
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
            _riIndex.Add(value, _intPositionAdded);
            // Advancing the target by one makes consecutive adds without a new target land one
            // after another.
            _intPositionTarget = _intPositionAdded + 1;
            OnRowChange(RowChangeType.Added, value, _intPositionAdded);
            return _intPositionAdded;
        }

        internal void _Remove(Row value)
        {
            // A row not in this view is ignored and raises no events.
            int intFindIndex = _riIndex.GetIndex(value);
            if (intFindIndex >= 0)
            {
                OnRowChange(RowChangeType.Removing, value, intFindIndex);
                // The row is removed from the index while its position is still valid, before the
                // list entry is taken out.
                _riIndex.Remove(value);
                _lstEntries.RemoveAt(intFindIndex);
                _intPositionTarget = intFindIndex;
                OnRowChange(RowChangeType.Removed, value, intFindIndex);
            }
        }

        internal void _RemoveBlock(IEnumerable<ulong> arowRemove)
        {
            int i;
            List<int> alstFindIndex;
            // Both block events fire even if none of the IDs are in this view.
            OnRowBlockChange(RowBlockChangeType.Removing, arowRemove);
            // List entries are removed in the order the index returns their positions; each
            // RemoveAt shifts the later entries, so the positions must be valid in that order.
            alstFindIndex = _riIndex.RemoveBlock(arowRemove);
            for (i = 0; i < alstFindIndex.Count; i++)
            {
                int intIndex = alstFindIndex[i];
                _intPositionTarget = intIndex;
                _lstEntries.RemoveAt(intIndex);
            }
            OnRowBlockChange(RowBlockChangeType.Removed, arowRemove);
        }

        internal void _RemoveAt(int nIndex)
        {
            // No bounds check here; an invalid index throws from the list.
            Row value = _lstEntries[nIndex];
            OnRowChange(RowChangeType.Removing, value, nIndex);
            _riIndex.Remove(_lstEntries[nIndex]);
            _lstEntries.RemoveAt(nIndex);
            _intPositionTarget = nIndex;
            OnRowChange(RowChangeType.Removed, value, nIndex);
        }

        internal void _Clear(bool bFire)
        {
            // An empty list returns early, so no Clearing or Cleared events fire.
            if (_lstEntries.Count == 0)
                return;

            if (bFire)
                OnRowChange(RowChangeType.Clearing, null, -1);
            _lstEntries.Clear();
            _riIndex.Rebuild();
            _intPositionTarget = -1;
            if (bFire)
                OnRowChange(RowChangeType.Cleared, null, -1);
        }

        // Permenetly empties the collection
        internal void _Reset(bool bFire)
        {
            // Unlike _Clear, only a single Reset event is raised, after the list is emptied.
            if (_lstEntries.Count == 0)
                return;

            _lstEntries.Clear();
            _riIndex.Rebuild();
            _intPositionTarget = -1;
            if (bFire)
                OnRowChange(RowChangeType.Reset, null, -1);
        }

        internal bool _Contains(Row value)
        {
            return _riIndex.Contains(value);
        }

        protected virtual void OnRowChange(RowChangeType lctChange, Row rowChange, int nIndex)
        {
            // Row change events raised while events are held are dropped, not queued; block move,
            // block change and sort events are not held.
            if (_bHoldEvents)
                return;
            if (_onRowChange != null)
            {
                _onRowChange(this, new RowChangeEventArgs(lctChange, rowChange, nIndex));
            }
        }

        public event RowChangeEventHandler RowChange
        {
            add { _onRowChange += value; }
            remove { _onRowChange -= value; }
        }

        protected internal virtual void OnBlockMove(BlockMoveEventType lctChange, int startIndex, int count)
        {
            if (_evtBlockMove != null)
            {
                _evtBlockMove(this, new BlockMoveEventEventArgs(lctChange, startIndex, count));
            }
        }

        public event BlockMoveEventEventHandler BlockMove
        {
            add { _evtBlockMove += value; }
            remove { _evtBlockMove -= value; }
        }

        protected internal virtual void OnRowBlockChange(RowBlockChangeType lctChange, IEnumerable<ulong> arowChange)
        {
            if (_evtRowBlockChange != null)
            {
                _evtRowBlockChange(this, new RowBlockChangeEventArgs(lctChange, arowChange));
            }
        }

        public event RowBlockChangeEventHandler RowBlockChange
        {
            add { _evtRowBlockChange += value; }
            remove { _evtRowBlockChange -= value; }
        }

        //
        // Summary:
        //     Raises the RowSortChanged event.
        protected internal virtual void OnRowSortChanged()
        {
            if (_eventRowSortChanged != null)
                _eventRowSortChanged(this, EventArgs.Empty);
        }
        public event EventHandler RowSortChanged
        {
            add { _eventRowSortChanged += value; }
            remove { _eventRowSortChanged -= value; }
        }


        /// <summary>
        /// Stops row change events until ReleaseEvents is called.
        /// </summary>
        protected internal void HoldEvents()
        {
            _bHoldEvents = true;
        }

        protected internal void ReleaseEvents(bool bFireReset)
        {
            // Passing true sends one Reset event so listeners can resync after the changes they
            // missed.
            _bHoldEvents = false;
            if (bFireReset)
                OnRowChange(RowChangeType.Reset, null, -1);
        }

        private int _CleanIndex(int intIndex)
        {
            // Example with 5 rows: 7 becomes 5, which means append, and -4 becomes -1.
            intIndex = Math.Max(-1, intIndex);
            intIndex = Math.Min(_lstEntries.Count, intIndex);
            return intIndex;
        }

        private int _CleanBlockIndex(int intIndex, int rowCount)
        {
            intIndex = Math.Max(0, intIndex);
            // Example with 10 rows and a block of 3: 9 becomes 7 and -2 becomes 0.
            intIndex = Math.Min(_lstEntries.Count - rowCount, intIndex);
            return intIndex;
        }

        private void _CheckSort(bool force)
        {
            // A non-short-circuit or; either a pending sort or force triggers the work.
            if (_bSortRows | force)
            {
                // The flag is cleared first, so a failure in the comparer leaves no sort pending.
                _bSortRows = false;
                if (_rowSort.Count > 0)
                {
                    // Runs the sort as a parallel query on at least two threads, with one comparer
                    // built from the current options.
                    var threads = Math.Max(2, Environment.ProcessorCount);
                    _lstEntries = _lstEntries.AsParallel().WithDegreeOfParallelism(threads).OrderBy(p => p, _rowSort.CreateExecuter(_matchCaseSort, _ignoreSymbolsSort, _cultureInfoSort)).ToList();
                    // The sort yields a new list, so the index is rebuilt over that list; the old
                    // list and index are left as they were.
                    _riIndex = new IDIndex64<Row>(_lstEntries);
                }
                else
                    ApplyOrigionalRowOrder();
                // Rebuilt on both paths so position and ID lookups match the new order.
                _riIndex.Rebuild();
            }
        }
    }
}
