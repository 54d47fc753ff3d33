using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using WelmeLio.Core.Collections.IDCollection;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Constant;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Events;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;

namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Views
{
    /// <summary>
    /// Represents a collection of Columns
    /// </summary>
    public class ColumnViewCollection : IColumnViewCollection
    {
        #region Fields

        /// <summary>
        /// The source table backing this collection.
        /// </summary>
        private ColumnCollection _ccSource;

        /// <summary>
        /// The index of the current sort base.
        /// </summary>
        private readonly List<ColumnView> _lstEntries;

        /// <summary>
        /// The Index cache.
        /// </summary>
        private readonly IDIndex32<ColumnView> _riIndex;

        /// <summary>
        /// The width holder object.
        /// </summary>
        private IColumnWidthContainer _columnWidths;

        #endregion

        #region Properties

        /// <summary>
        /// Gets/Sets the IColumnWidhtContainer to use for this ColumnViewCollection.
        /// </summary>
        public IColumnWidthContainer ColumnWidths
        {
            get
            {
                return _columnWidths;
            }
            set
            {
                _columnWidths = value;
            }
        }

        /// <summary>
        /// The number of Columns in this collection.
        /// </summary>
        public int Count
        {
            get
            {
                return _lstEntries.Count;
            }
        }

        /// <summary>
        /// Returns the number of changes that have occured within this ColumnViewCollection
        /// Change occurances include additions, removals, reset, and ColumnView changes.
        /// </summary>
        public int ChangeCount { get; internal set; }

        /// <summary>
        /// Indicates wether or not this collection is difference from it's source.
        /// </summary>
        public bool SourceDifferent
        {
            get
            {
                if (_bSourceDifferent == null)
                    _bSourceDifferent = _IsSourceDifferent();

                return _bSourceDifferent.Value;
            }
        }

        /// <summary>
        /// Gets/Sets the paramater cache's backing store.
        /// </summary>
        private bool? _bSourceDifferent;

        /// <summary>
        /// Returns the ColumnView with the given name.
        /// </summary>
        public ColumnView this[string strName]
        {
            get
            {
                int nIndex = FindByName(strName);
                return nIndex != -1 ? _lstEntries[nIndex] : null;
            }
        }

        /// <summary>
        /// Returns the ColumnView for the given column.
        /// </summary>
        public ColumnView this[Column value]
        {
            get
            {
                int nIndex = IndexOf(value);
                return nIndex != -1 ? _lstEntries[nIndex] : null;
            }
        }

        /// <summary>
        /// Returns the column at the specified index.
        /// </summary>
        public ColumnView this[int index]
        {
            get
            {
                return _lstEntries[index];
            }
            internal set
            {
                _lstEntries[index] = value;
            }
        }

        #endregion

        #region Lifecycle

        /// <summary>
        /// Create a ColumnViewCollection
        /// </summary>
        internal ColumnViewCollection()
        {
            // The index is created over this list, so every list change below must be matched by
            // an index change.
            _lstEntries = new List<ColumnView>();
            _riIndex = new IDIndex32<ColumnView>(_lstEntries);
        }

        #endregion

        #region GetEnumerator

        /// <summary>
        /// Returns an enumerator to use to iterate over the ColumnViewCollection.
        /// </summary>
        /// <returns>An IEnumerator object that represents the ColumnViewCollection instance.</returns>
        public IEnumerator<ColumnView> GetEnumerator()
        {
            // Return the enum for the list.
            return _lstEntries.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            // Return the enum for the list.
            return _lstEntries.GetEnumerator();
        }

        #endregion

        #region Change Signaling

        /// <summary>
        /// Forces the change count to be updated.
        /// </summary>
        public void NudgeChangeCount()
        {
            // Raises ChangeCount without an event, so readers polling the count see a change.
            ChangeCount++;
        }

        /// <summary>
        /// Induces a recheck of the Source table's column definitions.
        /// </summary>
        public void CheckSourceDifference()
        {
            // Clears the cached answer; SourceDifferent recomputes it on next read.
            _bSourceDifferent = null;
        }

        #endregion

        #region Sorting

        /// <summary>
        /// Sorts this column list by column header name.
        /// </summary>
        public void Sort(SortDirection direction)
        {
            // Get a modifier and add it to the anonymous comparer.
            int directionMod = direction == SortDirection.Ascending ? 1 : -1;

            // Sort, using our current comparison.
            _lstEntries.Sort(((colLeft, colRight) => String.Compare(colLeft.Column.Name, colRight.Column.Name, StringComparison.CurrentCulture) * directionMod));

            // Rebuild our index to match.
            _riIndex.Rebuild();

            // Tell our listeners they should re-update.
            OnColumnViewChanged(ColumnViewChangeType.Reset, -1);
        }

        /// <summary>
        /// Aligns this column presentation to have the same sorting as the given list of columns.
        /// </summary>
        /// <param name="sequence">The list to align to.</param>
        public void AlignWith(IEnumerable<ColumnView> sequence)
        {
            // The location we are going to place the column.
            int nLocation = 0;

            // Loop through the list of columns given.
            foreach (ColumnView sColumn in sequence)
            {
                // Get the current location of the given column.
                int nSourceLocation = IndexOf(sColumn.Column);

                // If we found it, move the column.
                if (nSourceLocation != -1)
                    _MoveIndex(nSourceLocation, nLocation);

                // Increment our location pointer
                nLocation++;
            }

            // Tell our listeners
            OnColumnViewChanged(ColumnViewChangeType.Reset, -1);
        }

        #endregion

        #region Comparison / Synchronization

        /// <summary>
        /// Removes or adds any columns that have changed since we last synced.
        /// </summary>
        /// <param name="bMakeVisible">Forces all columns to show up.</param>
        public void SyncAll(bool bMakeVisible)
        {
            // Remove any columns no longer in the source.
            for (int i = _lstEntries.Count - 1; i >= 0; i--)
            {
                // Walks backwards so RemoveAt does not shift entries yet to be visited. These
                // removals raise no events; one Reset at the end covers them.
                ColumnView cColumn = this[i];
                
                // If we did not find this column, remove it.
                if(!_ccSource.Contains(cColumn.Column))
                {
                    // Remove from the index
                    _riIndex.Remove(cColumn);

                    // Remove from the main list.
                    _lstEntries.RemoveAt(i);
                }
            }

            // Now loop through the table columns.
            for(int i = 0; i < _ccSource.Count; i++)
            {
                // Get the source column.
                Column cColumn = _ccSource[i];

                // See if we happen to have this column.
                int nIndex = FindByValue(cColumn);

                // If we didn't find, add
                if(nIndex == -1)
                {
                    // Make a column view
                    ColumnView cvView = new ColumnView(this, cColumn);

                    // Add it in at the specified index.
                    _lstEntries.Insert(i, cvView);

                    // Add it to the index.
                    _riIndex.Add(cvView, i);
                }
                else if(nIndex != i) // Location does not match.
                {
                    // Out-of-place view is taken out and reinserted at the source position i, so
                    // after pass i the first i+1 entries match the source order.
                    ColumnView cvView = this[nIndex];

                    // Remove this column from the index.
                    _riIndex.Remove(cvView);

                    // Remove from the main list.
                    _lstEntries.RemoveAt(nIndex);

                    // Update visibility and source wrapping
                    if (cvView.CheckVisible(bMakeVisible) || cvView.HasSourceChanged(cColumn))
                        cvView.UpdateColumn(cColumn);

                    // Re-Add it back in at the specified index.
                    _lstEntries.Insert(i, cvView);

                    // Add it to the index.
                    _riIndex.Add(cvView, i);
                }
                else // we have the column, correctly sorted.
                {
                    // Update just the column.
                    ColumnView cvView = this[nIndex];

                    // CheckVisible runs first, and when it returns true the column is rewrapped
                    // without consulting HasSourceChanged.
                    if (cvView.CheckVisible(bMakeVisible) || cvView.HasSourceChanged(cColumn))
                        cvView.UpdateColumn(cColumn);
                }
            }

            // We are now Synced
            _bSourceDifferent = false;

            // Notify anyone listening to us that we are changed. just in case.
            OnColumnViewChanged(ColumnViewChangeType.Reset, -1);
        }

        /// <summary>
        /// Removes any columns that it finds attached to this ColumnViewCollection
        /// that are not attached to the source collection, and copies
        /// any columns added to the ColumnCollection.
        /// 
        /// This is faster than the sync all method.
        /// </summary>
        public void SyncChanges()
        {
            // First, remove and column view columns that do not match the source.
            for (int i = _lstEntries.Count - 1; i >= 0; i--)
            {
                // Unlike SyncAll, each removal here raises Removing, and no Removed or Reset
                // follows.
                ColumnView cColumn = this[i];

                // If we did not find this column, remove it.
                if (!_ccSource.Contains(cColumn.Column))
                {
                    // Notify our listeners that we are removing.
                    OnColumnViewChanged(ColumnViewChangeType.Removing, i);

                    // Remove from the index
                    _riIndex.Remove(cColumn);

                    // Remove from the main list.
                    _lstEntries.RemoveAt(i);
                }
            }

            // Insert point for new columns: just after the last matched existing column, so new
            // views keep their source neighbours without reordering existing ones.
            int nStart = 0;

            // Now loop through the table columns.
            for(int i = 0; i < _ccSource.Count; i++)
            {
                // Get the source column.
                Column cColumn = _ccSource[i];
                
                // See if we happen to have this column.
                int nIndex = FindByValue(_ccSource[i]);

                // If we didn't find, add
                if(nIndex == -1)
                {
                    // Make a column view
                    ColumnView cvView = new ColumnView(this, _ccSource[i]);

                    // Add it in at the specified index.
                    _lstEntries.Insert(nStart, cvView);

                    // Add it to the index.
                    _riIndex.Add(cvView, nStart);

                    // Tell our listenes that we added.
                    OnColumnViewChanged(ColumnViewChangeType.Added, nStart);

                    // Increment our starting location.
                    nStart++;
                }
                else
                {
                    // Update just the column.
                    ColumnView cvView = this[nIndex];

                    // Existing views are never moved or made visible here; only their wrapped
                    // column is refreshed.
                    if (cvView.HasSourceChanged(cColumn))
                    {
                        cvView.UpdateColumn(cColumn);
                        // Reports the view's position, which can differ from the source position
                        // when the orders diverge.
                        OnColumnViewChanged(ColumnViewChangeType.Changed, nIndex);
                    }

                    // Keep our new column location at the end of this column.
                    nStart = nIndex + 1;
                }
            }
        }

        /// <summary>
        /// Finds the previous Visible column, at the specified index.
        /// </summary>
        /// <param name="nStart">The location to start searching from.</param>
        /// <returns>Returns the index of the visible column, -1 if none found.</returns>
        public int PreviousVisible(int nStart)
        {
            // Search includes nStart itself; nStart must be below Count or the indexer throws.
            for (int i = nStart; i >= 0; i--)
                if (this[i].Visible)
                    return i;

            return -1;
        }

        /// <summary>
        /// Finds the next Visible column, at the specified index.
        /// </summary>
        /// <param name="nStart">The location to start searching from.</param>
        /// <returns>Returns the index of the visible column, -1 if none found.</returns>
        public int NextVisible(int nStart)
        {
            // Search includes nStart itself; a negative nStart makes the indexer throw.
            for (int i = nStart; i < _lstEntries.Count; i++)
                if (this[i].Visible)
                    return i;

            return -1;
        }

        #endregion

        #region Membership

        /// <summary>
        /// Returns wether or not this column collection contains a the specified column.
        /// </summary>
        /// <param name="value">The column to check.</param>
        /// <returns>Returns true if the column is found, false otherwise.</returns>
        public bool Contains(Column value)
        {
            return FindByValue(value) != -1;
        }

        /// <summary>
        /// Finds the index of the given column in the main table.
        /// </summary>
        /// <param name="value">The column to find.</param>
        /// <returns>Returns the index of the given column, -1 if not found.</returns>
        public int IndexOf(Column value)
        {
            return FindByValue(value);
        }

        /// <summary>
        /// Retrieves the index of the given column.
        /// </summary>
        /// <param name="strName">The Name of the column to find.</param>
        /// <returns>The Index of the column if found, -1 otherwise.</returns>
        public int IndexOf(string strName)
        {
            return FindByName(strName);
        }

        #endregion
        
        #region Column Width Access

        /// <summary>
        /// Attempts to set the same width for each visible column included
        /// in the given list. If this ColumnViewCollection is not attached to
        /// a table, then the width will not be set.
        /// </summary>
        /// <param name="colsUpdate">The list of columns that need updating.</param>
        /// <param name="intWidth">The width to set for each column</param>
        /// <returns>
        /// Returns true if all the columns were visible and the width has been set, 
        /// false otherwise.
        /// </returns>
        public bool SetWidths(IEnumerable<ColumnView> colsUpdate, int intWidth)
        {
            if (_SetGridWidths(colsUpdate, intWidth))
                return true;

            return false;
        }

        /// <summary>
        /// Updates the column width for the column found at the given columnIndex.
        /// </summary>
        /// <param name="columnIndex">The location of the column to update.</param>
        /// <param name="intWidth">The width to update.</param>
        /// <returns>Returns true if the column was updated successfully, false otherwise.</returns>
        public bool UpdateColumnWidth(int columnIndex, int intWidth)
        {
            // Out-of-range positions return false instead of throwing.
            if (columnIndex < 0)
                return false;

            if (columnIndex >= _lstEntries.Count)
                return false;

            // Force the width to be updated.
            _lstEntries[columnIndex].UpdateWidth(intWidth);

            return true;
        }

        #endregion

        #region Overload Overrides

        /// <summary>
        /// Does an element by element comparison of this list comparison with
        /// the given object if it is a ColumnViewCollection.
        /// </summary>
        /// <param name="obj">The object to compare.</param>
        /// <returns>Returns true if this object is a ColumnViewCollection 
        /// with the same length and the same column ordering and visibilities.
        /// False otherwise.</returns>
        public override bool Equals(object obj)
        {
            // Cast.
            ColumnViewCollection ccOther = obj as ColumnViewCollection;

            if (ccOther != null)
            {
                if (Count == ccOther.Count)
                {
                    for (int i = 0; i < Count; i++)
                    {
                        // Order and visibility both count; widths are not compared.
                        if (this[i].Column.CompareTo(ccOther[i].Column) != 0)
                            return false;

                        if (this[i].Visible != ccOther[i].Visible)
                            return false;
                    }
                }
                else
                    return false;
            }
            else
                return false;

            return true;
        }

        /// <summary>
        /// Returns a HashCode for this item.
        /// </summary>
        /// <returns>A HashCode applicable to this object.</returns>
        public override int GetHashCode()
        {
            // XOR ignores order and cancels duplicate pairs, so equal collections share a hash but
            // reordered ones do too.
            int nResult = 0;

            // Loop through the collection and XOR all 
            // the hashcodes for the columns in this ColumnViewCollection.
            for (int i = 0; i < Count; i++)
                nResult ^= this[i].Column.GetHashCode();

            return nResult;
        }

        #endregion

        #region Event Handling

        /// <summary>
        /// Backing store for the table change event.
        /// </summary>
        private event ColumnViewChangedEventHandler _evtColumnViewChanged;

        /// <summary>
        /// Notifies the registered listeners that this collection has been altered.
        /// </summary>
        /// <param name="lctChange">The type of change that occurred.</param>
        /// <param name="nIndex">The Index that was changed.</param>
        protected internal virtual void OnColumnViewChanged(ColumnViewChangeType lctChange, int nIndex)
        {
            // Nudge change anyway.
            _bSourceDifferent = null;

            // Visual changes such as width do not bump ChangeCount; every change still clears the
            // cached source difference.
            if (lctChange != ColumnViewChangeType.Visual)
                ChangeCount++;

            // Notify any subscribers that we have been altered
            if (_evtColumnViewChanged != null)
                _evtColumnViewChanged(this, new ColumnViewChangedEventArgs(lctChange, nIndex));
        }

        /// <summary>
        /// Notifies the registered listeners that this collection has been altered.
        /// </summary>
        /// <param name="lctChange">The type of change that occurred.</param>
        /// <param name="nIndex">The Index that was changed.</param>
        /// <param name="nOldIndex">The Original index, only valid for movement changes.</param>
        protected internal virtual void OnColumnViewChanged(ColumnViewChangeType lctChange, int nIndex, int nOldIndex)
        {
            // Nudge change anyway.
            _bSourceDifferent = null;

            if (lctChange != ColumnViewChangeType.Visual)
                ChangeCount++;

            // Notify any subscribers that we have been altered
            if (_evtColumnViewChanged != null)
                _evtColumnViewChanged(this, new ColumnViewChangedEventArgs(lctChange, nIndex, nOldIndex));
        }

        /// <summary>
        /// Fires when someone changes the values of this collection.
        /// </summary>
        public event ColumnViewChangedEventHandler ColumnViewChanged
        {
            add
            {
                _evtColumnViewChanged += value;
            }
            remove
            {
                _evtColumnViewChanged -= value;
            }
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Determines wether or not the source table has been altered since we last synchronized.
        /// </summary>
        /// <returns>true, if there are additions or rows, false otherwise.</returns>
        private bool _IsSourceDifferent()
        {
            // Objects are higher priority than actual length.
            if (_ccSource.Count != _lstEntries.Count)
                return true;

            // Loop through the table columns to see if they match.
            for(int i = 0; i < _ccSource.Count; i++)
            {
                // See if columns match, or if we are hiding one.
                if(_ccSource[i].ID != this[i].ID || !this[i].Visible)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Clears out this column view list.
        /// </summary>
        internal void _Clear()
        {
            _lstEntries.Clear();
            _riIndex.Rebuild();
        }

        /// <summary>
        /// Updates the given column collection as a source for this view.
        /// </summary>
        /// <param name="ccColumns">The column collection to use as the source.</param>
        internal void _UpdateSource(ColumnCollection ccColumns)
        {
            // Switching source drops all views; they are rebuilt by a later sync.
            _ccSource = ccColumns;
            _lstEntries.Clear();
            _riIndex.Rebuild();
        }

        /// <summary>
        /// Moves the given column to a new location in this collection.
        /// </summary>
        /// <param name="cvMove">The column to move.</param>
        /// <param name="nNewPos">The new location for that column.</param>
        /// <returns>Returns true if the column was moved, false otherwise.</returns>
        internal bool _MoveItemTo(ColumnView cvMove, int nNewPos)
        {
            // Get the current position.
            int nOldPos = _lstEntries.IndexOf(cvMove);

            // Should we move.
            if(_MoveIndex(nOldPos, nNewPos))
            {
                // The event carries the new position first, then the old one.
                OnColumnViewChanged(ColumnViewChangeType.Moved, nNewPos, nOldPos);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Moves this item a relative amount within the parent collection.
        /// </summary>
        /// <param name="cvMove">The column to move.</param>
        /// <param name="nAmount">The amount to move, negative numbers move towards the beginning of the list.</param>
        /// <returns>Returns true if this item was moved, false if the move would move outside of the collection.</returns>
        internal bool _MoveItem(ColumnView cvMove, int nAmount)
        {
            // Get the current position.
            int nOldPos = _lstEntries.IndexOf(cvMove);

            // Get the new position.
            int nNewPos = nOldPos + nAmount;

            // Should we move.
            if (_MoveIndex(nOldPos, nNewPos))
            {
                OnColumnViewChanged(ColumnViewChangeType.Moved, nNewPos, nOldPos);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Moves the entry at the specified location within this collection to a new location.
        /// </summary>
        /// <param name="nOldPos">The location of the entry to be moved.</param>
        /// <param name="nNewPos">The location to move the entry to.</param>
        /// <returns>Returns true if the move was successfull, false otherwise.</returns>
        internal bool _MoveIndex(int nOldPos, int nNewPos)
        {
            // Check for trivalities.
            if (nOldPos == nNewPos)
                return false;

            // An item not in this list gives an index of -1 and is rejected here.
            if (nOldPos < 0 || nOldPos >= _lstEntries.Count)
                return false;

            if (nNewPos < 0 || nNewPos >= _lstEntries.Count)
                return false;

            // Shifts the items between the two positions by one and drops the moved item into the
            // gap; e.g. moving 1 to 3 shifts items 2 and 3 down to 1 and 2.
            ColumnView cvMove = _lstEntries[nOldPos];

            // Remove the item from the index.
            _riIndex.Remove(cvMove);

            // Shuffle the entries.
            if (nOldPos < nNewPos)
            {
                for (int i = nOldPos; i < nNewPos; i++)
                    _lstEntries[i] = _lstEntries[i + 1];
            }
            else
            {
                for (int i = nOldPos; i > nNewPos; i--)
                    _lstEntries[i] = _lstEntries[i - 1];
            }

            _lstEntries[nNewPos] = cvMove;
            // Only the moved item is reindexed; the shifted items rely on the index resolving
            // positions from the shared list.
            _riIndex.Add(cvMove, nNewPos);
            return true;
        }

        /// <summary>
        /// Gets the position for a column moved a specified amount.
        /// </summary>
        /// <param name="cvMove">The column to move.</param>
        /// <param name="nAmount">The amount to move the column.</param>
        /// <returns>The new position of the column, -1 if the item cannot be moved.</returns>
        /// <remarks>Useful for checks.</remarks>
        internal int _Get_MoveItemPos(ColumnView cvMove, int nAmount)
        {
            // Get the current position.
            int nOldPos = _lstEntries.IndexOf(cvMove);

            if(nOldPos != -1)
            {
                // Get the new position.
                int nNewPos = nOldPos + nAmount;

                // Yields the target position only when it lies inside the list, matching the
                // bounds _MoveIndex accepts, except that a zero amount still passes here.
                if (nNewPos >= 0 && nNewPos < _lstEntries.Count)
                    return nNewPos;
            }

            return -1;
        }

        /// <summary>
        /// Sets the column width through the width helper.
        /// If this column collection does not have a width helper,
        /// this function will do nothing but return false.
        /// </summary>
        /// <param name="colUpdate">The column to set the width on.</param>
        /// <param name="intWidth">The width to set.</param>
        /// <returns>Returns true if the column width was set, false otherwise.</returns>
        internal bool _SetGridWidth(ColumnView colUpdate, int intWidth)
        {
            if (_columnWidths != null)
                return _columnWidths.SetGridWidth(colUpdate.Column, intWidth);

            return false;
        }

        /// <summary>
        /// Sets a group of column widths through the width helper, if one is specified for this column collection.
        /// If the column widths is not specified, then no widths are set.
        /// </summary>
        /// <param name="colsUpdate">The columns to update to.</param>
        /// <param name="intWidth">The width to set.</param>
        /// <returns>Returns true if all columns were successfully updated, false otherwise.</returns>
        internal bool _SetGridWidths(IEnumerable<ColumnView> colsUpdate, int intWidth)
        {
            if(_columnWidths != null)
                return _columnWidths.SetGridWidths(colsUpdate.Select((item) => item.Column), intWidth);

            return false;
        }

        /// <summary>
        /// Gets the width of a column through the width helper.
        /// Returns null, if no width helper is set.
        /// </summary>
        /// <param name="colUpdate">The column to look up.</param>
        /// <returns>The width of the column.</returns>
        internal int? _GetGridWidth(ColumnView colUpdate)
        {
            if (_columnWidths != null)
                return _columnWidths.GetGridWidth(colUpdate.Column);

            return null;
        }

        #endregion

        #region Find Methods

        private int FindByValue(Column colFind)
        {
            // Lookup is by column ID, so a different Column instance with the same ID matches.
            return _riIndex.GetIndexByID(colFind.ID);
        }

        /// <summary>
        /// Find a heading with the given name.
        /// </summary>
        /// <param name="strName">The name to find.</param>
        /// <returns>The index of the heading if found, -1 otherwise.</returns>
        private int FindByName(string strName)
        {
            for (int i = 0; i < _lstEntries.Count; i++)
                if (String.Compare(strName, this[i].Column.Name, StringComparison.OrdinalIgnoreCase) == 0)
                    return i;

            return -1;
        }

        #endregion
    }
}
