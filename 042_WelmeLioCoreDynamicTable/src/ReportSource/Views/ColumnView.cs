using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.DynamicTable.Events;
using System;

namespace WelmeLio.Core.DynamicTable.ReportSource.Views
{
    /// <summary>
    /// Wraps a column with this view's own width and visibility. The column's ChangeCount is
    /// recorded so changes to the column can be detected.
    /// </summary>
    public class ColumnView : IIdenifiable<uint>
    {
        #region Fields (5) 

        private readonly ColumnViewCollection _cvcParent;
        private Column _colWrap;
        private int _intColumnVersion;
        private int _intWidth = -1;
        private bool _bVisible = true;

        #endregion Fields 

        #region Constructors (2) 

        internal ColumnView(
            ColumnViewCollection cvcParent,
            Column colWrap)
        {
            _cvcParent = cvcParent;
            _colWrap = colWrap;
            // Records the column's change count at wrap time, so HasSourceChanged can detect later
            // edits.
            _intColumnVersion = _colWrap.ChangeCount; 
        }

        internal ColumnView(
            ColumnViewCollection cvcParent,
            ColumnView colvCopy)
        {
            _cvcParent = cvcParent;
            _colWrap = colvCopy._colWrap;
            _intColumnVersion = colvCopy._intColumnVersion;
            // The copy takes the column and visibility but not the local width, which starts at
            // -1. Width then comes from the parent when it has one.
            _bVisible = colvCopy._bVisible;
        }
        #endregion Constructors 

        #region Properties (4) 

        /// <summary>
        /// if the source changes this should be marked as 
        /// dirty and the summary should be rebuilt
        /// </summary>
        public Column Column
        {
            get { return _colWrap; }
        }

        /// <summary>
        /// get the ID
        /// </summary>
        public uint ID
        {
            get { return _colWrap.ID; }
        }

        /// <summary>
        /// if the value is -1 then it will return the same 
        /// as the column, and if changed then it is its own
        /// width later on
        /// </summary>
        public int Width
        {
            get 
            {
                // A width stored in the parent overrides the local one, and the result is cached
                // locally. When the parent has none, the last local value is kept, -1 at first.
                _intWidth = _cvcParent._GetWidth(_colWrap) ?? _intWidth;
                return _intWidth; 
            }
            set
            {
                // The comparison uses the Width getter, so it checks against the parent's stored
                // width, not just the cached field.
                if(Width != value)
                {
                    _intWidth = value;
                    _cvcParent._SetWidth(_colWrap, _intWidth);
                    _NotifyChange();
                }
            }
        }

        /// <summary>
        /// is the presentation visible in this view. user cannot 
        /// select it in the indicator view
        /// </summary>
        public bool Visible
        {
            get
            {
                return _bVisible;
            }
            set
            {
                if(_bVisible != value)
                {
                    _bVisible = value;
                    // Becoming visible writes the cached width back to the parent, so the column
                    // reappears at its previous size; -1 means no width was ever read.
                    if (_bVisible && _intWidth != -1)
                        _cvcParent._SetWidth(_colWrap, _intWidth);
                    _NotifyChange();
                }
            }
        }
        #endregion Properties 

        #region Methods (5) 

        // Public Methods (3) 

        public bool MoveItemTo(int nPosition)
        {
            return _cvcParent != null && _cvcParent._MoveItemTo(this, nPosition);
        }

        public bool MoveItem(int nAmount)
        {
            return _cvcParent != null && _cvcParent._MoveItem(this, nAmount);
        }

        public bool CanMoveItem(int nAmount)
        {
            // -1 from the parent means the move is not possible. A view without a parent can never
            // move.
            return _cvcParent != null && _cvcParent._Get_MoveItemPos(this, nAmount) != -1;
        }

        // Internal Methods (2) 

        /// <summary>
        /// if check is true and it was originally false it will
        /// make true
        /// </summary>
        /// <param name="bSet"></param>
        /// <returns>true if the original was updated</returns>
        internal bool CheckVisible(bool bSet)
        {
            // This only ever turns visibility on and raises no change event, unlike the Visible
            // setter.
            if(bSet && !_bVisible)
            {
                _bVisible = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// request if the collection has been modified
        /// </summary>
        /// <param name="colCheck"></param>
        /// <returns></returns>
        internal bool HasSourceChanged(Column colCheck)
        {
            // The column counts as changed if the ID differs or if the recorded version differs
            // from the count on either the wrapped or the checked column.
            return 
                colCheck.ID != _colWrap.ID ||
                _intColumnVersion != _colWrap.ChangeCount ||
                _intColumnVersion != colCheck.ChangeCount;
        }

        internal void UpdateColumn(Column colWrap)
        {
            _colWrap = colWrap;
            _intColumnVersion = _colWrap.ChangeCount; 
        }

        // Private Methods (1) 

        private void _NotifyChange()
        {
            if (_cvcParent != null)
            {
                _cvcParent.OnColumnViewChanged(ColumnViewChangeType.Changed, 
                    _cvcParent.IndexOf(_colWrap));
            }
        }
        #endregion Methods 
    }
}
