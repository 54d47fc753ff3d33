using System.Collections;
using System.Collections.Generic;
using System.Linq;
using WelmeLio.Core.Collections.IDCollection;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Constant;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Events;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;

namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Views
{
    /// <summary>
    /// Ordered list of columns with an ID index kept beside it. Every mutation must update both the
    /// list and the index, or ID lookups return stale positions.
    /// </summary>
    public class ColumnPresentation : IColumnCollection
    {
        #region Private Fields

        /// <summary>
        /// The list of column indexes.
        /// </summary>
        private readonly List<Column> _lstEntries = new List<Column>();

        /// <summary>
        /// The Index of Index values available for this list.
        /// </summary>
        private readonly IDIndex32<Column> _riIndex;

        #endregion

        #region Constructor

        /// <summary>
        /// Createa a new <see cref="ColumnPresentation"/>
        /// </summary>
        internal ColumnPresentation()
        {
            // The index is built over the same list instance, so it sees the list's contents but
            // must be told of each position change.
            _riIndex = new IDIndex32<Column>(_lstEntries);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the Number of Items in the <see cref="ColumnPresentation"/>
        /// </summary>
        public int Count
        {
            get
            {
                return _lstEntries.Count;
            }
        }

        /// <summary>
        /// Gets the amont of changes that have occurred on this source.
        /// </summary>
        public int ChangeCount { get; internal set; }

        /// <summary>
        /// Returns the <see cref="Column"/> at the specified index.
        /// </summary>
        public Column this[int index]
        {
            get
            {
                return _lstEntries[index];
            }
        }

        /// <summary>
        /// Returns the <see cref="Column"/> with the given name, null if none found.
        /// </summary>
        public Column this[string strName]
        {
            get
            {
                int nIndex = FindByName(strName);
                return nIndex != -1 ? _lstEntries[nIndex] : null;
            }
        }

        #endregion

        #region GetEnumerator

        /// <summary>
        /// Returns an enumerator to use to iterate over the ColumnPresentation.
        /// </summary>
        /// <returns>An IEnumerator object that represents the ColumnPresentation instance.</returns>
        public IEnumerator GetEnumerator()
        {
            return _lstEntries.GetEnumerator();
        }

        IEnumerator<Column> IEnumerable<Column>.GetEnumerator()
        {
            return _lstEntries.GetEnumerator();
        }

        #endregion

        #region Modification

        /// <summary>
        /// Adds a new item to this column presentation
        /// </summary>
        /// <param name="value">The item to add</param>
        /// <returns>The index at which the item was added.</returns>
        internal int Add(Column value)
        {
            int nIndex = _lstEntries.Count;
            _lstEntries.Add(value);
            // The new entry's position is the old count, taken before the add; for three entries
            // it is 3.
            _riIndex.Add(value, nIndex);

            OnColumnChange(ColumnChangeType.Added, nIndex);
            return nIndex;
        }

        /// <summary>
        /// Notifies the index that a value has changed so that it can be re-cached.
        /// </summary>
        /// <param name="value">The value that has changed.</param>
        /// <returns>Returns true if the value was changed, false if the value was not in this collection.</returns>
        internal bool Update(Column value)
        {
            // Get the Index for the given heading
            int nIndex = _riIndex.GetIndex(value);

            // If the heading was found, tell the cache to re-store it in case the name has changed.
            if (nIndex >= 0)
            {
                // Remove and reinsert at the same position so the slot holds the passed instance,
                // which may be a new object with the same ID.
                _lstEntries.RemoveAt(nIndex);
                _lstEntries.Insert(nIndex, value);

                OnColumnChange(ColumnChangeType.Changed, nIndex);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Inserts an item into this <see cref="ColumnPresentation"/>
        /// </summary>
        /// <param name="index">The index at which to insert the value</param>
        /// <param name="value">The value to add</param>
        internal void Insert(int index, Column value)
        {
            // Add to the list, and update the index.
            _lstEntries.Insert(index, value);
            // Entries after the insert point shift up by one; the index is told only about the new
            // entry, so later positions rely on the index's own handling of the shift.
            _riIndex.Add(value, index);

            OnColumnChange(ColumnChangeType.Added, index);
        }

        /// <summary>
        /// Removes an item from this <see cref="ColumnPresentation"/>
        /// </summary>
        /// <param name="value">The value to remove</param>
        internal void Remove(Column value)
        {
            // Get the location, to verify success.
            int nIndex = _riIndex.GetIndex(value);

            // Were we successful
            if (nIndex >= 0)
            {
                // Removing is raised while the entry is still present, so listeners can read it at
                // nIndex before it goes.
                OnColumnChange(ColumnChangeType.Removing, nIndex);

                // Update
                _riIndex.Remove(value);
                // The index entry is dropped before the list entry, while nIndex still names the
                // value.
                _lstEntries.RemoveAt(nIndex);

                OnColumnChange(ColumnChangeType.Removed, nIndex);
            }
        }

        /// <summary>
        /// Resets this presentation, removing all items
        /// </summary>
        internal void Clear()
        {
            // The index is rebuilt from the emptied list rather than cleared entry by entry; -1 in
            // both events means no single position.
            OnColumnChange(ColumnChangeType.Reseting, -1);
            _lstEntries.Clear();
            _riIndex.Rebuild();
            OnColumnChange(ColumnChangeType.Reset, -1);
        }

        #endregion

        #region Finding

        /// <summary>
        /// Gets the index of the given column
        /// </summary>
        /// <param name="value">The value to find</param>
        /// <returns>The index of the value or -1.</returns>
        public int IndexOf(Column value)
        {
            return _riIndex.GetIndex(value);
        }

        /// <summary>
        /// Returns wether or not we contain the given column.
        /// </summary>
        /// <param name="value">The value to find.</param>
        /// <returns>true, if found; false, otherwise.</returns>
        public bool Contains(Column value)
        {
            return _riIndex.Contains(value);
        }

        /// <summary>
        /// Find a heading with the given name.
        /// </summary>
        /// <param name="strName">The name to find.</param>
        /// <returns>The index of the heading if found, -1 otherwise.</returns>
        public int FindByName(string strName)
        {
            // Linear, case-insensitive ordinal scan; with duplicate names the first match wins.
            for (int i = 0; i < _lstEntries.Count; i++)
                if (string.Compare(strName, this[i].Name, System.StringComparison.OrdinalIgnoreCase) == 0)
                    return i;

            return -1;
        }

        /// <summary>
        /// Finds the location of the row with the given ID.
        /// </summary>
        /// <param name="rowID">The ID to find.</param>
        /// <returns>The location of the ID in the table, -1 if not found.</returns>
        public int FindIDIndex(uint rowID)
        {
            // Despite the row wording, this resolves a column ID to its position in this
            // presentation.
            return _riIndex.GetIndexByID(rowID);
        }

        /// <summary>
        /// Find the Heading for the given ID number.
        /// Largly just saving typing.
        /// </summary>
        /// <param name="uintID">The ID to find.</param>
        /// <returns>Either the cached instance of the heading if found, or null otherwise.</returns>
        public Column FindID(uint uintID)
        {
            return _riIndex[uintID];
        }

        /// <summary>
        /// Gets the current index of a given heading in this cache.
        /// </summary>
        /// <param name="value">The Value to search for.</param>
        /// <returns>The Index value of the heading in this cache if found, -1 otherwise.</returns>
        public int GetIndex(Column value)
        {
            return _riIndex.GetIndex(value);
        }

        /// <summary>
        /// Gets the current index for a given key
        /// </summary>
        /// <param name="id">The ID to seek</param>
        /// <returns>The Index of the item</returns>
        public int GetIndexByID(uint id)
        {
            return _riIndex.GetIndexByID(id);
        }

        /// <summary>
        /// Aligns the column order with the sort order of the given table.
        /// </summary>
        /// <param name="idrcSource">The Source to align to.</param>
        internal void AlignOrder(IIdenifiableCollection<uint, Column> idrcSource)
        {
            // Get a comparer based on the current order of the data source
            var idicCursor = new IDIndexComparer32<Column>(idrcSource);

            // Sort our list of entries on that comparer.
            _lstEntries.Sort(idicCursor);

            // Rebuild our index cache
            _riIndex.Rebuild();
        }

        #endregion

        #region Event Handling

        /// <summary>
        /// The backing store for the column list changed event.
        /// </summary>
        private event ColumnChangeEventHandler _onColumnChanged;

        /// <summary>
        /// Fires off the <see cref="ColumnChange"/> event.
        /// </summary>
        /// <param name="lctChange">The type of change that has occured.</param>
        /// <param name="nIndex">The first location to alter, -1 if none.</param>
        protected virtual void OnColumnChange(ColumnChangeType lctChange, int nIndex)
        {
            // The count rises even while events are held, so ChangeCount still shows that held
            // changes happened.
            ChangeCount++;
            if (_bHoldEvents)
                return;

            // Fire off the event, if anyone is listening
            if (_onColumnChanged != null)
                _onColumnChanged(this, new ColumnChangeEventArgs(lctChange, nIndex));
        }

        /// <summary>
        /// Fires when either the visibility or sort order of the columns are changed.
        /// </summary>
        public event ColumnChangeEventHandler ColumnChange
        {
            add
            {
                _onColumnChanged += value;
            }
            remove
            {
                _onColumnChanged -= value;
            }
        }

        /// <summary>
        /// Indicates wether or not this collection is currently
        /// suspended from firing it's change events.
        /// </summary>
        private bool _bHoldEvents = false;

        /// <summary>
        /// Stop firing 
        /// </summary>
        protected internal void HoldEvents()
        {
            _bHoldEvents = true;
        }

        /// <summary>
        /// Release the events and fire them all again.
        /// </summary>
        /// <param name="bFireReset">Wether or not to fire a reset event.</param>
        protected internal void ReleaseEvents(bool bFireReset)
        {
            // Held changes are not replayed; passing true sends one Reset so listeners reload
            // everything.
            _bHoldEvents = false;
            if(bFireReset)
                OnColumnChange(ColumnChangeType.Reset, -1);
        }

        #endregion
    }
}
