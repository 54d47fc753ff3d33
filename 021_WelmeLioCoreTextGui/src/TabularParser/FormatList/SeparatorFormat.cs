namespace WelmeLio.Core.Text.Gui.TabularParser.FormatList
{
    using System;
    using System.Text;
    using System.Text.RegularExpressions;
    using WelmeLio.Core.Text.TabularParser;

    /// <summary>
    /// Represents a preset tabular format.
    /// </summary>
    public class SeparatorFormat
    {
        /// <summary>
        /// The maximum length of a name.
        /// </summary>
        private const int c_intMaxNameLength = 256;

        /// <summary>
        /// The name.
        /// </summary>
        private string _strName;

        /// <summary>
        /// The parent collection.
        /// </summary>
        private SeparatorFormatCollection _ccParent;

        /// <summary>
        /// The ordinal.
        /// </summary>
        private int _nOrdinal;

        /// <summary>
        /// Open string for a field.
        /// </summary>
        private string _strFieldOpen;

        /// <summary>
        /// Close string for a field.
        /// </summary>
        private string _strFieldClose;

        /// <summary>
        /// Seperator between fields.
        /// </summary>
        private string _strFieldSeparate;

        /// <summary>
        /// If all fields should be surrounded in quotes.
        /// </summary>
        private bool _bAlwaysSurround;

        /// <summary>
        /// Should a header be implicitly produced.
        /// </summary>
        private bool _bIncludeHeader;

        /// <summary>
        /// If this is the default.
        /// </summary>
        private bool _bDefault;

        /// <summary>
        /// The number of changes applied.
        /// </summary>
        private int _intChangeCount;

        /// <summary>
        /// Initializes a new instance of the <see cref="SeparatorFormat"/> class.
        /// </summary>
        /// <param name="strName">The name.</param>
        internal SeparatorFormat(string strName)
        {
            // The name is cleaned here, but unlike the Name setter an empty result is accepted;
            // CleanName throws if given null because Regex.Replace rejects null input.
            _strName = CleanName(strName);
            // An ordinal of -1 marks a format that belongs to no collection; the collection
            // assigns the real position when the format is added or inserted.
            _nOrdinal = -1;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SeparatorFormat"/> class.
        /// </summary>
        /// <param name="strName">The name.</param>
        /// <param name="colCopy">The format to copy.</param>
        internal SeparatorFormat(string strName, SeparatorFormat colCopy)
            : this(colCopy)
        {
            // The copy constructor runs first, so every setting is copied from the source, and
            // then only the name is replaced with the cleaned new name.
            _strName = CleanName(strName);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SeparatorFormat"/> class.
        /// </summary>
        /// <param name="colCopy">The format to copy.</param>
        internal SeparatorFormat(SeparatorFormat colCopy)
        {
            // This is a field-by-field copy that does not copy the parent, so the new format
            // starts detached and raises no collection events until a collection adopts it.
            _strName = colCopy._strName;
            _strFieldOpen = colCopy._strFieldOpen;
            _strFieldClose = colCopy._strFieldClose;
            _strFieldSeparate = colCopy._strFieldSeparate;
            _bAlwaysSurround = colCopy._bAlwaysSurround;
            _bIncludeHeader = colCopy._bIncludeHeader;
            // The Default flag is copied as well, so a copied default can briefly sit beside the
            // original default until one of them is set again.
            _bDefault = colCopy._bDefault;
            _nOrdinal = colCopy._nOrdinal;
            // The change count is carried over, so a copy looks as changed as its source.
            _intChangeCount = colCopy._intChangeCount;
        }

        /// <summary>
        /// Gets or sets the parent.
        /// </summary>
        internal SeparatorFormatCollection Parent
        {
            get
            {
                return _ccParent;
            }

            set
            {
                // Clearing the parent also resets the ordinal to -1, so a detached format never
                // reports a stale position through FireChanged or CheckDefault.
                _ccParent = value;
                if (_ccParent == null)
                {
                    _nOrdinal = -1;
                }
            }
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name
        {
            get
            {
                return _strName;
            }

            set
            {
                // The value goes through the same cleaning as the constructor, so whitespace runs
                // become spaces and the name is cut to 256 characters before the emptiness check.
                value = CleanName(value);
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException("The SeparatorFormat name cannot be empty.");
                }

                // The comparison ignores case, so changing only the letter case (for example "tab"
                // to "Tab") leaves the stored name unchanged and raises no change event.
                if (string.Compare(value, _strName, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    _strName = value;
                    _FireChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the field (open) string.
        /// </summary>
        public string FieldOpen
        {
            get
            {
                return _strFieldOpen;
            }

            set
            {
                // The static Equals guards against null, and setting the same value raises no
                // change event.
                if (!Equals(_strFieldOpen, value))
                {
                    _strFieldOpen = value;
                    _FireChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the field (close) string.
        /// </summary>
        public string FieldClose
        {
            get
            {
                return _strFieldClose;
            }

            set
            {
                if (!Equals(_strFieldClose, value))
                {
                    _strFieldClose = value;
                    _FireChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the field seperator string.
        /// </summary>
        public string FieldSeparate
        {
            get
            {
                return _strFieldSeparate;
            }

            set
            {
                if (!Equals(_strFieldSeparate, value))
                {
                    _strFieldSeparate = value;
                    _FireChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether fields are always surrounded.
        /// </summary>
        public bool AlwaysSurround
        {
            get
            {
                return _bAlwaysSurround;
            }

            set
            {
                if (!Equals(_bAlwaysSurround, value))
                {
                    _bAlwaysSurround = value;
                    _FireChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether an implicit header should be produced.
        /// </summary>
        public bool IncludeHeader
        {
            get
            {
                return _bIncludeHeader;
            }

            set
            {
                if (!Equals(_bIncludeHeader, value))
                {
                    _bIncludeHeader = value;
                    _FireChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this is the default.
        /// </summary>
        public bool Default
        {
            get
            {
                return _bDefault;
            }

            set
            {
                if (!Equals(_bDefault, value))
                {
                    // The flag is set before the collection is asked to clear the other defaults,
                    // so this format's own index is excluded from the reset.
                    _bDefault = value;
                    // Clearing the flag does not pick another default, so the collection can end
                    // up with no default at all.
                    if (_bDefault)
                    {
                        _CheckDefault();
                    }

                    _FireChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the ordinal.
        /// </summary>
        public int Ordinal
        {
            get
            {
                return _nOrdinal;
            }

            internal set
            {
                // Only the collection sets this; it equals the index in the list while the format
                // is attached and -1 when it is detached.
                _nOrdinal = value;
            }
        }

        /// <summary>
        /// Gets or sets the number of changes applied.
        /// </summary>
        /// <remarks>
        /// This is used internally to determine when a change has been made.
        /// </remarks>
        public int ChangeCount
        {
            get
            {
                return _intChangeCount;
            }

            internal set
            {
                _intChangeCount = value;
            }
        }

        /// <summary>
        /// Makes the display name.
        /// </summary>
        /// <returns>The display name.</returns>
        public string MakeDisplayName()
        {
            StringBuilder strName = new StringBuilder();
            strName.Append(_strName);
            if (_bIncludeHeader)
            {
                strName.Append(" (header)");
            }
            else
            {
                strName.Append(" (no header)");
            }

            return strName.ToString();
        }

        /// <summary>
        /// Determines whether this instance is valid.
        /// </summary>
        /// <returns>
        /// <c>true</c> if valid.
        /// </returns>
        public bool IsValid()
        {
            // Only the separator decides validity, so a format with empty open and close strings
            // is still valid when it has a separator.
            return !string.IsNullOrEmpty(_strFieldSeparate);
        }

        /// <summary>
        /// Moves to the specified position.
        /// </summary>
        /// <param name="nPos">The position.</param>
        /// <returns>
        /// <c>true</c> if moved.
        /// </returns>
        public bool MoveTo(int nPos)
        {
            // A detached format cannot move; the collection rejects positions outside 0 to
            // Count-1.
            return _ccParent != null && _ccParent.MoveTo(this, nPos);
        }

        /// <summary>
        /// Moves by the specified amount.
        /// </summary>
        /// <param name="nAmount">The amount.</param>
        /// <returns>
        /// <c>true</c> if moved.
        /// </returns>
        public bool MoveItem(int nAmount)
        {
            // The amount is relative, so -1 moves the format one place up; a move past either end
            // is rejected and returns false.
            return _ccParent != null && _ccParent.MoveItem(this, nAmount);
        }

        /// <summary>
        /// Deletes this instance.
        /// </summary>
        public void Delete()
        {
            if (_ccParent != null)
            {
                _ccParent.Remove(this);
            }
        }

        /// <summary>
        /// Gets the set of tokens.
        /// </summary>
        /// <returns>The set of tokens.</returns>
        public TokenSet ToTokens()
        {
            TokenSet setTokens = new TokenSet();
            // Each stored string is passed through TokenSet.DecodeChar, so a named value such as
            // "Tab" can stand for a character.
            setTokens.FieldOpen = TokenSet.DecodeChar(_strFieldOpen);
            setTokens.FieldClose = TokenSet.DecodeChar(_strFieldClose);
            setTokens.FieldSeparate = TokenSet.DecodeChar(_strFieldSeparate);
            return setTokens;
        }

        /// <summary>
        /// Resets this instance to the defaults.
        /// </summary>
        public void Reset()
        {
            // The fields are set directly rather than through the setters, so no change event is
            // raised and the change count stays the same.
            _strFieldOpen = string.Empty;
            _strFieldClose = string.Empty;
            _strFieldSeparate = "\t";
            _bAlwaysSurround = false;
            _bIncludeHeader = true;
            _bDefault = false;
        }

        /// <summary>
        /// Cleans the name.
        /// </summary>
        /// <param name="strSource">The string.</param>
        /// <returns>The cleaned string.</returns>
        public static string CleanName(string strSource)
        {
            // Replace white space with spaces.
            strSource = Regex.Replace(strSource, @"\s", " ").Trim();

            // Limit the length.
            if (strSource.Length > c_intMaxNameLength)
            {
                // The name is cut to 256 characters; for example, a 300-character name keeps its
                // first 256 characters.
                strSource = strSource.Substring(0, c_intMaxNameLength);
            }

            return strSource;
        }

        /// <summary>
        /// Fires the changed.
        /// </summary>
        private void _FireChanged()
        {
            // The count goes up even while the format is detached, so it also records edits made
            // before the format joins a collection.
            _intChangeCount++;
            if (_ccParent != null)
            {
                // The ordinal is passed so listeners can find the changed row by its index.
                _ccParent.FireChanged(_nOrdinal);
            }
        }

        /// <summary>
        /// Checks the default.
        /// </summary>
        private void _CheckDefault()
        {
            if (_ccParent != null)
            {
                // The collection clears the Default flag on every other format; each of those
                // setters fires its own Changed event.
                _ccParent.CheckDefault(_nOrdinal);
            }
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return Name;
        }
    }
}
