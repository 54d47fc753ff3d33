using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Common;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Events;

namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Views
{
    /// <summary>
    /// Represents the works for a single Column entry.
    /// </summary>
    public class ColumnView : NotificationObject, IIdenifiable<uint>
    {
        #region Fields

        /// <summary>
        /// The source collection for this item.
        /// </summary>
        private readonly ColumnViewCollection _cvcParent;

        /// <summary>
        /// The Column that this entry is wrapping
        /// </summary>
        private Column _colWrap;

        /// <summary>
        /// The version of our column as it was when we copied it.
        /// </summary>
        private int _intColumnVersion;

        #endregion

        #region Constructors

        /// <summary>
        /// Create a <see cref="ColumnView"/> around the specified Column
        /// </summary>
        /// <param name="cvcParent">The parent Column view collection</param>
        /// <param name="colWrap">The Option to wrap</param>
        internal ColumnView(ColumnViewCollection cvcParent, Column colWrap)
        {
            _cvcParent = cvcParent;
            _colWrap = colWrap;
            // The column's change count at wrap time; HasSourceChanged compares against it later.
            _intColumnVersion = _colWrap.ChangeCount;
        }

        /// <summary>
        /// Copy another <see cref="ColumnView"/>
        /// </summary>
        /// <param name="cvcParent">The parent view collection.</param>
        /// <param name="colvCopy">The ColumnView to copy</param>
        internal ColumnView(ColumnViewCollection cvcParent, ColumnView colvCopy)
        {
            _cvcParent = cvcParent;
            _colWrap = colvCopy._colWrap;
            _intColumnVersion = colvCopy._intColumnVersion;
            // Visibility is copied but the cached width is not, so the copy reads its width afresh
            // from the new parent.
            _bVisible = colvCopy._bVisible;
        }

        #endregion
        #region Properties

        /// <summary>
        /// Property. Returns the parent ColumnViewCollection for this Column view.
        /// </summary>
        public ColumnViewCollection Parent
        {
            get
            {
                return _cvcParent;
            }
        }

        /// <summary>
        /// property. Returns the Column for this view item.
        /// </summary>
        public Column Column
        {
            get
            {
                return _colWrap;
            }
        }

        /// <summary>
        /// Returns the ID of this presentation entry.
        /// </summary>
        public uint ID
        {
            get
            {
                return _colWrap.ID;
            }
        }

        /// <summary>
        /// Returns the current location of this item in the Column presentation
        /// collection.
        /// </summary>
        public int Index
        {
            get
            {
                return _cvcParent.IndexOf(_colWrap);
            }
        }

        /// <summary>
        /// Returns the currently set width of this field.
        /// </summary>
        public int Width
        {
            get
            {
                // Width is fetched lazily from the parent's width container once and then cached;
                // with no container the cache stays null and -1 is returned.
                if (_intWidth == null)
                    _intWidth = _cvcParent._GetGridWidth(this);

                return _intWidth ?? -1;
            }
            set
            {
                // Widths of hidden columns are never changed through this setter.
                if (!_bVisible)
                    return;

                // Compares against the getter, so the width is first loaded from the container
                // before deciding whether anything changed.
                if (Width != value)
                {
                    // Update our width
                    _intWidth = value;

                    // Tell the parent about it.
                    _cvcParent._SetGridWidth(this, _intWidth ?? 0);

                    // Tell the parent that we just got a change, so
                    // anything binding to this collection can perform
                    // needed updates.
                    _NotifyVisualChange();

                    // A width change raises a Visual change, which the parent does not count in
                    // ChangeCount.
                    RaisePropertyChanged("Width");
                }
            }
        }

        /// <summary>
        /// The backing store for the Visible Property
        /// </summary>
        private bool _bVisible = true;

        /// <summary>
        /// The backing store for the width property.
        /// </summary>
        private int? _intWidth;

        /// <summary>
        /// Gets/Sets wether or not this item should be visible in the Presentation.
        /// </summary>
        public bool Visible
        {
            get { return _bVisible; }
            set
            {
                if (_bVisible != value)
                {
                    _bVisible = value;

                    // When a column is shown again its cached width is pushed back to the
                    // container, if a width was ever cached.
                    if (_bVisible && _intWidth.HasValue)
                        _cvcParent._SetGridWidth(this, _intWidth.Value);

                    _NotifyChange();
                    RaisePropertyChanged("Visible");
                }
            }
        }

        #endregion

        #region Inter-Collection Movement

        /// <summary>
        /// Moves this item to a specified location within the column view.
        /// </summary>
        /// <param name="nPosition">The location to move this item to.</param>
        /// <returns>true if the item was moved, false otherwise.</returns>
        public bool MoveItemTo(int nPosition)
        {
            // Should we move
            return _cvcParent != null && _cvcParent._MoveItemTo(this, nPosition);
        }

        /// <summary>
        /// Moves this item a relative amount within the parent collection.
        /// </summary>
        /// <param name="nAmount">The amount to move, negative numbers move towards the beginning of the list.</param>
        /// <returns>Returns true if this item was moved, false if the move would move outside of the collection.</returns>
        public bool MoveItem(int nAmount)
        {
            // Should we move
            return _cvcParent != null && _cvcParent._MoveItem(this, nAmount);
        }

        /// <summary>
        /// Checks wether or this item can move the specified amount within the current collection.
        /// </summary>
        /// <param name="nAmount">The amount to move this item.</param>
        /// <returns>true, if the item can move the specified amount; false, otherwise.</returns>
        public bool CanMoveItem(int nAmount)
        {
            // If these queries work, then we can just do the move.
            return _cvcParent != null && (_cvcParent._Get_MoveItemPos(this, nAmount) != -1);
        }

        #endregion

        /// <summary>
        /// Force the width of this entry to be updated.
        /// </summary>
        /// <param name="newWidth">The width to set.</param>
        internal void UpdateWidth(int newWidth)
        {
            // Unlike the Width setter, this updates only the cached value and does not write to
            // the container or notify the parent.
            if (!_bVisible)
                return;

            if(Width != newWidth)
            {
                _intWidth = newWidth;
                RaisePropertyChanged("Width");
            }
        }

        /// <summary>
        /// Sets our visible property if the set is true, and we are not visible.
        /// </summary>
        /// <param name="bSet">The setting to check.</param>
        /// <returns>Returns true if this column is now visible, false otherwise.</returns>
        internal bool CheckVisible(bool bSet)
        {
            // Only turns a column on, never off, and raises no events; SyncAll uses the return
            // value to force a rewrap.
            if(bSet && !_bVisible)
            {
                _bVisible = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks if the passed in column is different, and returns true if so.
        /// If the source has changed, this column wrapper is updated to reflect the
        /// current source.
        /// </summary>
        /// <param name="colCheck">The column to check against.</param>
        /// <returns>Returns true if the column has changed, false otherwise.</returns>
        internal bool HasSourceChanged(Column colCheck)
        {
            // A different ID means a different column.
            if (colCheck.ID != _colWrap.ID)
                return true;

            // Also true when the wrapped column itself changed after the version was recorded.
            if (_intColumnVersion != _colWrap.ChangeCount)
                return true;

            // Finally true when the incoming column's count differs from the recorded version,
            // even with the same ID.
            return _intColumnVersion != colCheck.ChangeCount;
        }

        /// <summary>
        /// Updates the column being wrapped on this item
        /// </summary>
        /// <param name="colWrap">The new wraped column.</param>
        internal void UpdateColumn(Column colWrap)
        {
            _colWrap = colWrap;
            // Records the new column's version so later checks compare against it.
            _intColumnVersion = _colWrap.ChangeCount;
        }

        /// <summary>
        /// Notifies this item's parent of a change.
        /// </summary>
        private void _NotifyChange()
        {
            // Reports the position in the parent so listeners can refresh that one entry.
            if (_cvcParent != null)
                _cvcParent.OnColumnViewChanged(ColumnViewChangeType.Changed, _cvcParent.IndexOf(_colWrap));
        }

        /// <summary>
        /// Notifies this item's parent of a visual change.
        /// </summary>
        private void _NotifyVisualChange()
        {
            if (_cvcParent != null)
                _cvcParent.OnColumnViewChanged(ColumnViewChangeType.Visual, _cvcParent.IndexOf(_colWrap));
        }
    }
}
