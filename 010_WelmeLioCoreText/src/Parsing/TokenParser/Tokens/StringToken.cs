/*
 * Token that recognises a fixed, case-sensitive string as it streams in, with _intPos holding how
 * many pattern characters have matched so far; an empty pattern never matches.
 */
using System.Text;
using WelmeLio.Core.Text.Parsing.TokenParser.Extensions;

namespace WelmeLio.Core.Text.Parsing.TokenParser.Tokens
{
    public class StringToken<TID> : TokenBase<TID>
    {
        #region Fields - private

        private readonly char[] _acMatch;
        private int _intPos;

        #endregion

        #region Properties

        public override int Length { get { return _acMatch.Length; } }

        #endregion

        #region Methods

        public StringToken(TID tID, string strMatch) : base(tID)
        {
            _acMatch = strMatch.ToCharArray();
        }

        public override bool ProcessChar(char cProcess)
        {
            if (0 == _acMatch.Length)
            {
                return false;
            }
            if (_acMatch[_intPos] == cProcess)
            {
                _intPos++;
                // On success _intPos stays at the pattern length, so PostMatch or Reset must run
                // before the next character, or the next lookup would index past the end of the
                // pattern.
                return (_intPos == _acMatch.Length);
            }
            // Matching resumes at the longest pattern prefix that ends the matched text followed by
            // this character, so "ababac" still finds "abac".
            for (int intLen = _intPos; 0 < intLen; intLen--)
            {
                // For "abac" after "aba" with the character b: intLen 3 fails because the third
                // pattern character is a. intLen 2 succeeds because b is the second pattern
                // character and the matched tail "a" equals the first, so _intPos becomes 2.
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
            // Moves the last Length characters of the buffer, the matched text, into the token and
            // rearms the matcher.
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
