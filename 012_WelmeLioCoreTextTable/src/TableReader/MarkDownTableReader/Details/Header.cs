using System;

namespace WelmeLio.Core.TextTable.TableReader.MarkDownTableReader.Details
{
    /// <summary>
    /// A named column of the markdown reader, holding its name and zero-based ordinal.
    /// </summary>
    public class Header
    {
        /// <summary>
        /// The <see cref="HeaderCollection"/> that owns this <see cref="Header"/>.
        /// </summary>
        private HeaderCollection _ccOwner;

        /// <summary>
        /// The name of the header.
        /// </summary>
        private readonly string _strName;

        /// <summary>
        /// The ordinal position of the header within a <see cref="Header"/>.
        /// </summary>
        private readonly int _intOrdinal;

        /// <summary>
        /// Initialises a new instance of the <see cref="Header"/> class
        /// with the specified schema.
        /// </summary>
        internal Header( HeaderCollection ccOwner, String strName, int intOrdinal )
        {
            // The owner is kept but never read within this class.
            _ccOwner = ccOwner;
            _strName = strName;
            _intOrdinal = intOrdinal;
        }

        #region Members

        /// <summary>
        /// Gets the name of the header.
        /// </summary>
        public string Name
        {
            get { return _strName; }
        }

        /// <summary>
        /// Gets the ordinal position of the header.
        /// </summary>
        public int Ordinal
        {
            get { return _intOrdinal; }
        }

        #endregion Members
    }
}
