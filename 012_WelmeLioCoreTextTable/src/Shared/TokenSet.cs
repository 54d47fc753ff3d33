/*
 * Describes a text format with string tokens rather than single chars: record open, close and
 * separator, field open, close and separator, plus flags for using new lines as record or field
 * separators. Empty strings mean unset. The classification methods sort a set into full (records
 * wrapped), wrapped (fields quoted) or simple.
 */
namespace WelmeLio.Core.TextTable.Shared
{
    public class TokenSet
    {
        #region Fields

        private bool _fieldSeparateNewLine;
        private bool _recordSeparateNewLine;
        private string _fieldOpen = string.Empty;
        private string _fieldClose = string.Empty;
        private string _fieldSeparate = string.Empty;
        private string _recordOpen = string.Empty;
        private string _recordClose = string.Empty;
        private string _recordSeparate = string.Empty;

        #endregion
        #region Constructors (2)

        public TokenSet()
        {
        }

        /// <summary>
        /// Copies all eight settings; strings are immutable, so the copy shares no mutable state
        /// with the source.
        /// </summary>
        public TokenSet(TokenSet tsCopy)
        {
            _recordOpen = tsCopy._recordOpen;
            _recordClose = tsCopy._recordClose;
            _recordSeparate = tsCopy._recordSeparate;
            _recordSeparateNewLine = tsCopy._recordSeparateNewLine;
            _fieldOpen = tsCopy._fieldOpen;
            _fieldClose = tsCopy._fieldClose;
            _fieldSeparate = tsCopy._fieldSeparate;
            _fieldSeparateNewLine = tsCopy._fieldSeparateNewLine;
        }

        #endregion
        #region Properties (8)

        public string RecordOpen
        {
            get { return _recordOpen; }
            set { _recordOpen = value; }
        }

        public string RecordClose
        {
            get { return _recordClose; }
            set { _recordClose = value; }
        }

        public string RecordSeparate
        {
            get { return _recordSeparate; }
            set { _recordSeparate = value; }
        }

        public bool RecordSeparateNewLine
        {
            get { return _recordSeparateNewLine; }
            set { _recordSeparateNewLine = value; }
        }

        public string FieldOpen
        {
            get { return _fieldOpen; }
            set { _fieldOpen = value; }
        }

        public string FieldClose
        {
            get { return _fieldClose; }
            set { _fieldClose = value; }
        }

        public string FieldSeparate
        {
            get { return _fieldSeparate; }
            set { _fieldSeparate = value; }
        }

        public bool FieldSeparateNewLine
        {
            get { return _fieldSeparateNewLine; }
            set { _fieldSeparateNewLine = value; }
        }

        #endregion
        #region Methods (9)

        /// <summary>
        /// Simple means neither full nor wrapped, so a set with only a field separator, or only
        /// new-line record separation, is simple.
        /// </summary>
        public bool IsSimple()
        {
            return !IsFull() && !IsWrapped();
        }

        /// <summary>
        /// Wrapped needs a field open token and a set that is not full. A set with record open and
        /// close counts as full even if its fields are quoted.
        /// </summary>
        public bool IsWrapped()
        {
            return !IsFull() && !string.IsNullOrEmpty(_fieldOpen) && !string.IsNullOrEmpty(_fieldOpen);
        }

        /// <summary>
        /// Full needs both record tokens; a set with only RecordOpen does not count until Check
        /// pairs it.
        /// </summary>
        public bool IsFull()
        {
            return !string.IsNullOrEmpty(_recordOpen) && !string.IsNullOrEmpty(_recordClose);
        }

        /// <summary>
        /// Pairs up open and close tokens. When exactly one of a pair is set, the other takes its
        /// value, so FieldOpen "[" with an empty FieldClose becomes "[" for both. Pairs that are
        /// both set or both empty are left alone.
        /// </summary>
        public void Check()
        {
            if (!(string.IsNullOrEmpty(_recordOpen) == string.IsNullOrEmpty(_recordClose)))
            {
                _recordOpen = string.IsNullOrEmpty(_recordOpen) ? _recordClose : _recordOpen;
                _recordClose = _recordOpen;
            }

            if (!(string.IsNullOrEmpty(_fieldOpen) == string.IsNullOrEmpty(_fieldClose)))
            {
                _fieldOpen = string.IsNullOrEmpty(_fieldOpen) ? _fieldClose : _fieldOpen;
                _fieldClose = _fieldOpen;
            }
        }

        public static TokenSet CreateCSV()
        {
            // Records are split by new lines rather than by a record separator token.
            return new TokenSet() { FieldOpen = "\"", FieldClose = "\"", FieldSeparate = ",", RecordSeparateNewLine = true, };
        }

        /// <summary>
        /// Only the field separator is tested, against the empty string.
        /// </summary>
        public static bool IsMinimum(TokenSet taCheck)
        {
            if (taCheck == null)
            {
                return false;
            }

            return taCheck.FieldSeparate != string.Empty;
        }

        public void Clear()
        {
            _recordOpen = string.Empty;
            _recordClose = string.Empty;
            _recordSeparate = string.Empty;
            _recordSeparateNewLine = false;
            _fieldOpen = string.Empty;
            _fieldClose = string.Empty;
            _fieldSeparate = string.Empty;
            _fieldSeparateNewLine = false;
        }

        #endregion
    }
}
