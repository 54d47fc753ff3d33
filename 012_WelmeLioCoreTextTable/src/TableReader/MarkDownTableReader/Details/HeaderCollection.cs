using System.Collections;
using System.Collections.Generic;

namespace WelmeLio.Core.TextTable.TableReader.MarkDownTableReader.Details
{
    /// <summary>
    /// Represents a collection of <see cref="Header"/> objects from the markdown data reader.
    /// </summary>
    public class HeaderCollection : IEnumerable<Header>
    {
        /// <summary>
        /// The <see cref="MarkdownDataReader"/> that owns this <see cref="HeaderCollection"/>.
        /// </summary>
        private MarkdownDataReader _trOwner;

        /// <summary>
        /// Stores the list of <see cref="Header"/> in object.
        /// </summary>
        private readonly List<Header> _lstColumns = new List<Header>();

        /// <summary>
        /// Initialises a new instance of the <see cref="HeaderCollection"/> class
        /// with the specified columns.
        /// </summary>
        internal HeaderCollection( MarkdownDataReader trOwner, IEnumerable<string> enumFields )
        {
            _trOwner = trOwner;
            // Headers take the text of the header line's cells in order. Empty or duplicate names
            // are kept as they are, with ordinals 0, 1, 2, ...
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
