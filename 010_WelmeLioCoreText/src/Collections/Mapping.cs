using System;

namespace WelmeLio.Core.Text.Collections {

    /// <summary>
    /// Represents a mapping of name/ordinal references back and forth between column names and ordinals.
    /// </summary>
    public class
    Mapping
    {
        /// <summary>
        /// Without explicit values, the mapping is not required and Default is -1. Destination
        /// stays null until it is assigned.
        /// </summary>
        public
        Mapping(
            string strName,
            int nOrdinal
            )
        {
            _colSource = new Mapping.Column(strName, nOrdinal);
            _bRequired = false;
            _nDefault = -1;
        }

        public
        Mapping(
            string strName,
            int nOrdinal,
            bool bRequired
            )
        {
            _colSource = new Mapping.Column(strName, nOrdinal);
            _bRequired = bRequired;
            _nDefault = -1;
        }

        public
        Mapping(
            string strName,
            int nOrdinal,
            bool bRequired,
            int nDefault
            )
        {
            _colSource = new Mapping.Column(strName, nOrdinal);
            _bRequired = bRequired;
            _nDefault = nDefault;
        }

        #region --[ Properties ]--------------------------------------
        /// <summary>
        /// Provides read-only access to the current source definition.
        /// </summary>
        public Mapping.Column Source { get { return _colSource; } }

        /// <summary>
        /// Provides read/write access to the current destination column definition.
        /// </summary>
        public Mapping.Column Destination { get { return _colDest; } set { _colDest = value; } }

        /// <summary>
        /// Is this mapping required?
        /// </summary>
        public bool Required { get { return _bRequired; } }

        /// <summary>
        /// What is the default value of this column if no destination is available?
        /// </summary>
        public int Default { get { return _nDefault; } }
        #endregion


        /// <summary>
        /// Column is immutable, so renaming builds a new Column that keeps the current ordinal.
        /// Destination is left as it is.
        /// </summary>
        public void
        UpdateSourceName(
            string strNewName
            )
        {
            int nOrdinal = _colSource.Ordinal;

            _colSource = new Mapping.Column(strNewName, nOrdinal);
        }

        #region --[ Class: Mapping.Column ]----------------------------
        /// <summary>
        /// Represents the name and ordinal of a particular column. 
        /// </summary>
        public class
        Column
            : IComparable<Mapping.Column>
        {
            #region --[ Properties ]-------------------------------
            /// <summary>
            /// Accessor for the name of this column.
            /// </summary>
            public string Name { get { return _strName; } }

            /// <summary>
            /// Accessor for the ordinal of this column.
            /// </summary>
            public int Ordinal { get { return _nOrdinal; } }
            #endregion

            #region --[ Constructors ]----------------------------
            /// <summary>
            /// Constructs a new instance of the class.
            /// </summary>
            /// <param name="strName">The name for this column.</param>
            /// <param name="nOrdinal">The ordinal of this column.</param>
            public
            Column(
                string strName,
                int nOrdinal
                )
            {
                _strName = strName;
                _nOrdinal = nOrdinal;
            }
            #endregion


            #region --[ Interfaces ]------------------------------
            /// <see cref="System.IComparable{T}.CompareTo(T)"/>
            public int
            CompareTo(
                Mapping.Column other
                )
            {
                int nCompare = 0;

                // Names compare ordinally, ignoring case, and the ordinal only breaks ties. ("id",
                // 2) therefore sorts after ("ID", 1).
                nCompare = string.Compare(_strName, other._strName, StringComparison.OrdinalIgnoreCase);

                if (nCompare == 0)
                    nCompare = _nOrdinal - other._nOrdinal;

                return nCompare;
            }


            /// <see cref="object.Equals(object)"/>
            public override bool
            Equals(
                object obj
                )
            {
                Mapping.Column col = obj as Mapping.Column;

                // Equality follows CompareTo, so two columns whose names differ only in case and
                // share an ordinal are equal. Null and objects of other types are never equal.
                return (col is object && CompareTo(col) == 0);
            }


            /// <see cref="object.GetHashCode"/>
            public override int
            GetHashCode()
            {
                return StringComparer.OrdinalIgnoreCase.GetHashCode(_strName) ^ _nOrdinal;
            }
            #endregion


            #region --[ Private Data ]-------------------------------------------
            private readonly string _strName;
            private readonly int _nOrdinal;
            #endregion
        }
        #endregion


        #region --[ Private Data ]-------------------------------------------
        /// <summary>
        /// Source is replaced only through UpdateSourceName; Destination can be reassigned freely.
        /// </summary>
        private Mapping.Column _colSource;
        private Mapping.Column _colDest;

        private readonly bool _bRequired;
        private readonly int _nDefault;
        #endregion
    }

}
