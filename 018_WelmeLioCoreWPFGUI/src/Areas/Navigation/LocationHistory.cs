using System;
using System.Collections.Generic;
using System.Linq;

namespace WelmeLio.Core.WPFGUI.Areas.Navigation
{
    /// <summary>
    /// Back and forward history of visited locations.
    /// </summary>
    public class LocationHistory
    {
        #region Fields

        private readonly List<string> _lstItems = new List<string>();
        /// <summary>
        /// -1 means "at the newest entry". Position values 0..Count-1 mean the user has moved back
        /// into the history.
        /// </summary>
        private int _intPosition = -1;

        #endregion Fields

        #region Constructors

        public LocationHistory()
        {
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Return the number of items in the history
        /// </summary>
        public int Count
        {
            get { return _lstItems.Count; }
        }

        /// <summary>
        /// Get or set the position in the history.
        /// </summary>
        public int Position
        {
            // When not moved, reports the last index, e.g. 4 for five items, so --Position steps
            // back to 3.
            get { return PositionValid() ? _intPosition : _lstItems.Count - 1; }
            set { _intPosition = value; }
        }

        /// <summary>
        /// Current item.
        /// </summary>
        public string Current
        {
            // Empty string when the history holds no items.
            get { return PositionValid() ? _lstItems[_intPosition] : _lstItems.Count > 0 ? _lstItems[_lstItems.Count-1] : string.Empty; }
        }

        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Indexer, will return the given item from the history or generate an exception.
        /// </summary>
        /// <param name="intIndex"></param>
        /// <returns></returns>
        public string this[int intIndex]
        {
            get { return _lstItems[intIndex]; }
        }

        /// <summary>
        /// Add a filename to the history.
        /// </summary>
        /// <param name="strFileName"></param>
        public void AddEntry(string strFileName)
        {
            bool bAppend = true;

            if (PositionValid())
            {
                // Re-adding the current location, compared case-insensitively, is ignored. This
                // check is only made while Position is valid, not at the newest entry.
                if (String.Compare(strFileName, _lstItems[_intPosition], StringComparison.OrdinalIgnoreCase) == 0)
                {
                    bAppend = false;
                }
                else
                {
                    // Navigating somewhere new after moving back drops the forward entries.
                    // Position 1 of 5 items removes 3 entries.
                    int intRemove = _lstItems.Count - _intPosition - 1;

                    _lstItems.RemoveRange(_intPosition + 1, intRemove);
                }
            }

            if (bAppend)
            {
                _lstItems.Add(strFileName);
                // After an append, the position returns to "at the newest entry".
                _intPosition = -1;
            }
        }

        /// <summary>
        /// Clear the history.
        /// </summary>
        public void Clear()
        {
            // Position is not reset, so a stale index may remain until the next append or move.
            _lstItems.Clear();
        }

        /// <summary>
        /// Check if a move back (in time) is possible.
        /// </summary>
        /// <returns></returns>
        public bool CanMoveBack()
        {
            if (_lstItems.Count < 2)
                return false;

            // A -1 position counts as movable, because Position then reads as the last index.
            return _intPosition != 0;
        }

        /// <summary>
        /// Move back by one position, return true if the position is current valid.
        /// </summary>
        /// <returns></returns>
        public bool MoveBack()
        {
            if (CanMoveBack())
            {
                // Goes through the property, so from -1 this becomes Count-2.
                --Position;

                return PositionValid();
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Check if a move forward (in time) is possible.
        /// </summary>
        /// <returns></returns>
        public bool CanMoveForward()
        {
            if (_lstItems.Count < 2)
                return false;

            // At the newest entry there is nothing forward.
            if (_intPosition < 0) return false;

            return _intPosition < (_lstItems.Count - 1);
        }

        /// <summary>
        /// Move forward by one position, return true if the position is current valid.
        /// </summary>
        /// <returns></returns>
        public bool MoveForward()
        {
            if (CanMoveForward())
            {
                // Reaching Count-1 leaves a valid index rather than returning to -1.
                ++Position;

                return PositionValid();
            }
            else
            {
                return false;
            }
        }

        #endregion Public Methods

        #region Private Methods

        private bool PositionValid()
        {
            if (_intPosition < 0) return false;

            if (_intPosition > (_lstItems.Count - 1)) return false;

            return true;
        }

        private bool PositionInMove()
        {
            if (_intPosition < 0) return false;

            if (_intPosition > (_lstItems.Count - 2)) return false;

            return true;
        }

        #endregion Private Methods
    }
}
