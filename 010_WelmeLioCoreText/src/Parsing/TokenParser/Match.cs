namespace WelmeLio.Core.Text.Parsing.TokenParser
{
    /// <summary>
    /// One instance is reused by MatchProcessor for every yielded match, so callers must copy
    /// values before advancing the enumeration.
    /// </summary>
    public class Match<TID>
    {
        #region Fields - Private

        private string _textValue = string.Empty;
        private string _tokenValue = string.Empty;
        private int _intPosition;
        private TokenBase<TID> _tokenMatch;

        #endregion

        #region Methods

        /// <summary>
        /// Gets the matched token.
        /// </summary>
        /// <value>
        /// The token.
        /// </value>
        public TokenBase<TID> Token { get { return _tokenMatch; } }

        /// <summary>
        /// Gets the positions relative to the sttart of the scan.
        /// </summary>
        /// <value>
        /// The position.
        /// </value>
        public int Position { get { return _intPosition; } }

        /// <summary>
        /// Gets the string scanned before the matched token symbol.
        /// </summary>
        /// <value>
        /// The text value.
        /// </value>
        public string TextValue { get { return _textValue; } }

        /// <summary>
        /// Reset leaves TokenValue untouched; it is only replaced by the next update.
        /// </summary>
        public string TokenValue { get { return _tokenValue; } set { _tokenValue = value; } }

        /// <summary>
        /// Determine if the match signals the EOS.
        /// </summary>
        public bool IsEOS()
        {
            // A null token marks the final result, which holds the trailing text after the last
            // token.
            return _tokenMatch == null;
        }

        internal void _ResetSate()
        {
            _textValue = string.Empty;
            _intPosition = 0;
            _tokenMatch = null;
        }

        internal void _UpdateSate(string textValue, string tokenValue, int intPosition, TokenBase<TID> tokenMatch)
        {
            _textValue = textValue;
            _tokenValue = tokenValue;
            _intPosition = intPosition;
            _tokenMatch = tokenMatch;
        }

        #endregion
    }
}
