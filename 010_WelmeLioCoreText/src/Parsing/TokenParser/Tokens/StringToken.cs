using System.Text;
using WelmeLio.Core.Text.Parsing.TokenParser.Extensions;

namespace WelmeLio.Core.Text.Parsing.TokenParser.Tokens
{
    /// <summary>
    /// Matches a literal string across successive characters, tracking progress in _intPos.
    /// </summary>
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
            // An empty pattern never matches, which also protects the index below.
            if (0 == _acMatch.Length)
            {
                return false;
            }
            if (_acMatch[_intPos] == cProcess)
            {
                _intPos++;
                return (_intPos == _acMatch.Length);
            }
            // A repeat keeps progress only while the matched text is a run of that character;
            // otherwise matching restarts, counting this character if it begins the pattern.
            if (0 < _intPos && _acMatch[_intPos - 1] == cProcess && IsRunOf(cProcess))
            {
                return false;
            }
            _intPos = (_acMatch[0] == cProcess) ? 1 : 0;
            return false;
        }

        private bool IsRunOf(char cProcess)
        {
            for (int i = 0; i < _intPos; i++)
            {
                if (_acMatch[i] != cProcess)
                {
                    return false;
                }
            }
            return true;
        }

        public override void PostMatch(StringBuilder buffer, StringBuilder token)
        {
            // Moves the last Length characters, the matched text as typed, into the token.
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
