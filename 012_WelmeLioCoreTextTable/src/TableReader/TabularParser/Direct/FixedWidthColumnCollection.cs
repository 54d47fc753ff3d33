namespace WelmeLio.Core.TextTable.TableReader.TabularParser.Direct
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// Implements a collection of fixed with column positions for a fixed width text data record.
    /// </summary>
    public class FixedWidthColumnCollection : IEnumerable<int>
    {
        /// <summary>
        /// Occurs when the collection of column positions is modified.
        /// </summary>
        public event EventHandler PositionsChanged;

        #region Members

        /// <summary>
        /// Stores the positions.
        /// </summary>
        private readonly List<int> _lstColumnPositions = new List<int>();

        /// <summary>
        /// Stores the maximum line width of a line in a fixed width data record text file.
        /// </summary>
        private readonly int _intMaxLineWidth = int.MaxValue;

        #endregion Members

        #region Construction

        /// <summary>
        /// Initialises a new instance of the <see cref="FixedWidthColumnCollection"/> class.
        /// </summary>
        public FixedWidthColumnCollection()
        {
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="FixedWidthColumnCollection"/> class with a enumeration of ordered column positions.
        /// </summary>
        /// <param name="enumColumnPositions"></param>
        public FixedWidthColumnCollection( IEnumerable<int> enumColumnPositions )
        {
            // Positions pass through Add one at a time, so the input need not be sorted or unique;
            // any out-of-range values or duplicates are dropped.
            Add( enumColumnPositions );
        }

        #endregion Construction

        #region Operators

        /// <summary>
        /// Gets the number of positions in the collection.
        /// </summary>
        public int Count
        {
            get { return _lstColumnPositions.Count; }
        }

        /// <summary>
        /// Gets the <see cref="int"/> at the specified index.
        /// </summary>
        public int this[int intIndex]
        {
            get { return _lstColumnPositions[intIndex]; }
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection. 
        /// </summary>
        /// <returns>An enumerator that can be used to iterate through the collection.</returns>
        public IEnumerator<int> GetEnumerator()
        {
            return _lstColumnPositions.GetEnumerator();
        }

        /// <summary>
        /// Returns an enumerator that iterates through a collection. 
        /// </summary>
        /// <returns>An enumerator object that can be used to iterate through the collection.</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return _lstColumnPositions.GetEnumerator();
        }

        #endregion Operators

        #region Methods

        /// <summary>
        /// Add a range of column positions to the collection.
        /// </summary>
        public void Add( IEnumerable<int> enumColumnPositions )
        {
            foreach ( int intPosition in enumColumnPositions )
            {
                Add( intPosition );
            }
        }

        /// <summary>
        /// Adds a column position to the collection.
        /// </summary>
        public void Add( int intPosition )
        {
            // Only positions between 1 and the maximum line width are kept, because a break at
            // zero would make an empty first column.
            if ( intPosition > 0 && intPosition < _intMaxLineWidth )
            {
                // The list is always kept sorted and free of duplicates, which is what makes
                // BinarySearch valid here and in Remove, IndexOf and NearestIndex.
                int intIndex = _lstColumnPositions.BinarySearch( intPosition );
                if ( intIndex < 0 ) //Data.BinarySearch returns -index -1 if not found
                {
                    // The complement of a negative BinarySearch result is the insertion point, so
                    // inserting 7 into [5, 10] gives ~(-2) = 1 and yields [5, 7, 10]. Re-adding an
                    // existing position raises no event.
                    _lstColumnPositions.Insert( ~intIndex, intPosition );
                    OnPositionsChanged();
                }
            }
        }

        /// <summary>
        /// Removes a column position from the collection.
        /// </summary>
        public void Remove( int intPosition )
        {
            // A position that is not present is ignored without raising PositionsChanged.
            int intIndex = _lstColumnPositions.BinarySearch( intPosition );
            if ( intIndex >= 0 )   //Data.BinarySearch returns -index -1 if not found
            {
                _lstColumnPositions.RemoveAt( intIndex );
                OnPositionsChanged();
            }
        }

        /// <summary>
        /// Removes the column position at the specified index in the internal collection.
        /// </summary>
        public void RemoveAt( int intIndex )
        {
            // An index out of range is ignored instead of throwing, unlike the indexer.
            if ( IndexInRange( intIndex ) )
            {
                _lstColumnPositions.RemoveAt( intIndex );
                OnPositionsChanged();
            }
        }

        /// <summary>
        /// Clears all of the column positions in the collection.
        /// </summary>
        public void Clear()
        {
            // Clearing an empty collection raises no event, so listeners only hear of real
            // changes.
            if ( _lstColumnPositions.Count > 0 )
            {
                _lstColumnPositions.Clear();
                OnPositionsChanged();
            }
        }

        /// <summary>
        /// Gets the <see cref="int"/> at the specified index.
        /// </summary>
        public int GetInRange( int intIndex, int intDefault )
        {
            // Any index outside 0..Count-1 yields the caller's default instead of throwing.
            if ( intIndex >= _lstColumnPositions.Count )
            {
                return intDefault;
            }
            if ( intIndex < 0 )
            {
                return intDefault;
            }
            return _lstColumnPositions[intIndex];
        }

        /// <summary>
        /// Determines if a column collection position exists.
        /// </summary>
        public bool Contains( int intPosition )
        {
            return IndexOf( intPosition ) != -1;
        }

        /// <summary>
        /// Gets the index of the specified column collection position.
        /// </summary>
        public int IndexOf( int intPosition )
        {
            int intIndex = _lstColumnPositions.BinarySearch( intPosition );
            if ( intIndex >= 0 ) // Data.BinarySearch returns -index -1 if not found
            {
                return intIndex;
            }
            return -1;
        }

        /// <summary>
        /// Gets the closest index down to the specified position.
        /// </summary>
        public int NearestIndex( int intPosition, ref bool bExact )
        {
            // With fewer than two positions the result is 0 and bExact is left as the caller
            // passed it, even when the collection is empty and index 0 does not exist.
            if ( _lstColumnPositions.Count < 2 )
            {
                return 0;
            }

            int intIndex = _lstColumnPositions.BinarySearch( intPosition );
            if ( intIndex >= 0 )
            {
                bExact = true;
                return intIndex;
            }
            bExact = false;

            // The complement gives the first index whose position is greater, so the neighbours
            // below and above are the indexes just before it and at it.
            intIndex = ~intIndex;
            int intBefore = Math.Max( intIndex - 1, 0 ); // clamp at zero boundary
            int intAfter = Math.Min( intIndex, _lstColumnPositions.Count - 1 ); // clamp at length boundary

            // A tie goes to the later index: for [10, 20] and position 15, both distances are 5,
            // so index 1 is returned.
            if ( ( intPosition - _lstColumnPositions[intBefore] ) < ( _lstColumnPositions[intAfter] - intPosition ) )
            {
                return intBefore;
            }
            return intAfter;
        }

        /// <summary>
        /// Determines if a column position is in range.
        /// </summary>
        public bool IndexInRange( int intIndex )
        {
            return intIndex >= 0 && intIndex < _lstColumnPositions.Count;
        }

        #endregion Methods

        #region Events

        /// <summary>
        /// Raises the <see cref="E:PositionsChanged"/> event.
        /// </summary>
        protected virtual void OnPositionsChanged()
        {
            // The null check keeps a collection without subscribers from throwing when it changes.
            if ( PositionsChanged != null )
            {
                PositionsChanged( this, EventArgs.Empty );
            }
        }

        #endregion Events
    }
}
