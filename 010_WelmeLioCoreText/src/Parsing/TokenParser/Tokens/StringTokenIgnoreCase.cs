/*
 * Same streaming matcher as StringToken, but case-insensitive: the pattern is lowered once at
 * construction, and each input character is lowered with the current culture's TextInfo captured
 * at that time.
 */
using System;
using System.Globalization;
using System.Text;
using WelmeLio.Core.Text.Parsing.TokenParser.Extensions;

namespace WelmeLio.Core.Text.Parsing.TokenParser.Tokens
{
    public class StringTokenIgnoreCase<TID> : TokenBase<TID>
    {
        #region Fields - private

        private readonly char[] _acMatch;
        private readonly TextInfo _textInfo;
        private int _intPos;

        #endregion

        #region Properties

        public override int Length { get { return _acMatch.Length; } }

        #endregion

        #region Methods

        public StringTokenIgnoreCase(TID tID, string strMatch) : base(tID)
        {
            _acMatch = strMatch.ToLower().ToCharArray();
            _textInfo = CultureInfo.CurrentCulture.TextInfo;
        }

        public override bool ProcessChar(char cProcess)
        {
            if (0 == _acMatch.Length)
            {
                return false;
            }
            cProcess = _textInfo.ToLower(cProcess);
            if (_acMatch[_intPos] == cProcess)
            {
                _intPos++;
                // After a full match _intPos equals the pattern length until PostMatch or Reset
                // sets it back to zero.
                return (_intPos == _acMatch.Length);
            }
            // Fallback search as in StringToken, run over the lowered characters.
            for (int intLen = _intPos; 0 < intLen; intLen--)
            {
                if (_acMatch[intLen - 1] == cProcess && new string(_acMatch, _intPos - intLen + 1, intLen - 1) == new string(_acMatch, 0, intLen - 1))
                {
                    _intPos = intLen;
                    return false;
                }
            }
            _intPos = 0;
            return false;
        }

        public override void PostMatch(StringBuilder buffer, StringBuilder token)
        {
            // The characters moved come from the buffer, so the token text keeps the input's case,
            // e.g. "WWW" or "Http:".
            buffer.TransferEnd(buffer.Length - _acMatch.Length, token);
            _intPos = 0;
        }

        public override void Reset()
        {
            _intPos = 0;
        }

        #endregion
    }
}
