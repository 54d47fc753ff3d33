using System.Collections;
using System.Collections.Generic;

namespace WelmeLio.Core.TextTable.TableReader.TabularParser.Details
{
    /// <summary>
    /// Represents a collection of <see cref="Header"/> objects from the text data reader.
    /// </summary>
    public class HeaderCollection : IEnumerable<Header>
    {
        /// <summary>
        /// The <see cref="TextDataReader"/> that owns this <see cref="HeaderCollection"/>.
        /// </summary>
        private TextDataReader _trOwner;

        /// <summary>
        /// Stores the list of <see cref="Header"/> in object.
        /// </summary>
        private readonly List<Header> _lstColumns = new List<Header>();

        /// <summary>
        /// Initialises a new instance of the <see cref="HeaderCollection"/> class
        /// with the specified columns.
        /// </summary>
        internal HeaderCollection( TextDataReader trOwner, int nColumnCount )
        {
            _trOwner = trOwner;
            string strHeader;
            for ( int nColumn = 0; nColumn < nColumnCount; nColumn++ )
            {
                // Default names are zero-padded to two digits, so column 3 becomes "Column 03" and
                // column 12 becomes "Column 12".
                strHeader = string.Format( "Column {0:00}", nColumn );
                _lstColumns.Add( new Header( this, strHeader, nColumn ) );
            }
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="HeaderCollection"/> class
        /// with the specified columns.
        /// </summary>
        internal HeaderCollection( TextDataReader trOwner, IEnumerable<string> enumFields )
        {
            // The ordinal is the count so far, so headers are numbered 0, 1, 2, ... in field
            // order, and duplicate names get separate entries.
            _trOwner = trOwner;
            foreach ( string strHeader in enumFields )
            {
                int intOrdinal = _lstColumns.Count;
                _lstColumns.Add( new Header( this, strHeader, intOrdinal ) );
            }
        }

        /// <summary>
        /// Gets the number of <see cref="Header"/> objects in the <see cref="HeaderCollection"/>.
        /// </summary>
        public int Count
        {
            get { return _lstColumns.Count; }
        }

        /// <summary>
        /// Gets the <see cref="Header"/> at the specified index.
        /// </summary>
        public Header this[int nColumn]
        {
            get { return _lstColumns[nColumn]; }
        }

        /// <summary>
        /// Returns an enumerator that iterates through a collection. 
        /// </summary>
        /// <returns>An enumerator object that can be used to iterate through the fields collection.</returns>
        public IEnumerator<Header> GetEnumerator()
        {
            return _lstColumns.GetEnumerator();
        }

        /// <summary>
        /// Returns an enumerator that iterates through a collection. 
        /// </summary>
        /// <returns>An enumerator object that can be used to iterate through the fields collection.</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return _lstColumns.GetEnumerator();
        }
    }
}
