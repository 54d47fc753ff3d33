/*
 * Token that fires on every CR and LF and uses Alternative to flag the second character of a mixed
 * pair, so a caller can count CR LF or LF CR as one break.
 */
using System.Text;
using WelmeLio.Core.Text.Parsing.TokenParser.Extensions;

namespace WelmeLio.Core.Text.Parsing.TokenParser.Tokens
{
    public class NewLineAlternativeToken<TID> : TokenBase<TID>
    {
        #region Fields - private
        private char _cLastCRNL;
        private bool _bAlt;
        #endregion

        #region Properties

        public override int Length { get { return 1; } }

        public bool Alternative { get { return _bAlt; } }

        #endregion

        #region Methods

        public NewLineAlternativeToken(TID tID) : base(tID)
        {
        }

        /// <summary>
        /// Trace for "\r\n\r\n": the first CR has no predecessor; the LF differs from it and sets
        /// the flag; the next CR clears the flag because it was set; the final LF sets it again.
        /// Equal neighbours such as "\n\n" never set it, and any other character clears both
        /// fields.
        /// </summary>
        public override bool ProcessChar(char cProcess)
        {
            if ('\r' == cProcess || '\n' == cProcess)
            {
                if (char.MinValue != _cLastCRNL)
                {
                    if (cProcess == _cLastCRNL || _bAlt)
                    {
                        _bAlt = false;
                    }
                    else
                    {
                        _bAlt = true;
                    }
                }
                _cLastCRNL = cProcess;
                return true;
            }
            _cLastCRNL = char.MinValue;
            _bAlt = false;
            return false;
        }

        public override void PostMatch(StringBuilder buffer, StringBuilder token)
        {
            buffer.BufferTrim(c => ('\r' == c || '\n' == c), token);
        }

        public override void Reset()
        {
        }

        #endregion
    }
}
