/*
 * Single-character token that fires on any letter or digit, or on any other character when built
 * with invertResult.
 */
using System;
using System.Text;
using WelmeLio.Core.Text.Parsing.TokenParser.Extensions;

namespace WelmeLio.Core.Text.Parsing.TokenParser.Tokens
{
    public class AlphaNumericToken<TID> : TokenBase<TID>
    {
        #region Fields - private

        private readonly bool _invertResult;

        #endregion

        #region Properties

        public override int Length { get { return 1; } }

        public bool Invert { get { return _invertResult; } }

        #endregion

        #region Methods - Public

        public AlphaNumericToken(TID tID) : this(tID, false)
        {
        }

        public AlphaNumericToken(TID tID, bool invertResult) : base(tID)
        {
            _invertResult = invertResult;
        }

        public override bool ProcessChar(char cProcess)
        {
            if (_invertResult)
            {
                return !Char.IsLetterOrDigit(cProcess);
            }
            return Char.IsLetterOrDigit(cProcess);
        }

        /// <summary>
        /// Moves the whole trailing run of characters of the matched class into the token, not just
        /// the last one, using BufferTrim with the same test as ProcessChar.
        /// </summary>
        public override void PostMatch(StringBuilder buffer, StringBuilder token)
        {
            if (_invertResult)
            {
                buffer.BufferTrim(c => !Char.IsLetterOrDigit(c), token);
            }
            else
            {
                buffer.BufferTrim(Char.IsLetterOrDigit, token);
            }
        }

        /// <summary>
        /// Keeps no state between characters, so there is nothing to reset.
        /// </summary>
        public override void Reset()
        {
        }

        #endregion
    }
}
