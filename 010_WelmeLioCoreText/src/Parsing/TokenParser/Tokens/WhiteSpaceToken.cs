/*
 * Single-character token that fires on any whitespace character, or on any other character when
 * built with invertResult, and keeps no state between characters.
 */
using System;
using System.Text;
using WelmeLio.Core.Text.Parsing.TokenParser.Extensions;

namespace WelmeLio.Core.Text.Parsing.TokenParser.Tokens
{
    public class WhiteSpaceToken<TID> : TokenBase<TID>
    {
        #region Fields - private

        private readonly bool _invertResult;

        #endregion

        #region Properties

        public override int Length { get { return 1; } }

        public bool Invert { get { return _invertResult; } }
        #endregion

        #region Methods - Public

        public WhiteSpaceToken(TID tID) : this(tID, false)
        {
        }

        public WhiteSpaceToken(TID tID, bool invertResult) : base(tID)
        {
            _invertResult = invertResult;
        }

        public override bool ProcessChar(char cProcess)
        {
            if (_invertResult)
            {
                return !Char.IsWhiteSpace(cProcess);
            }
            return Char.IsWhiteSpace(cProcess);
        }

        /// <summary>
        /// Moves the whole trailing run of the matched class into the token, e.g. a buffer "ab \t"
        /// gives the token " \t" and leaves "ab".
        /// </summary>
        public override void PostMatch(StringBuilder buffer, StringBuilder token)
        {
            if (_invertResult)
            {
                buffer.BufferTrim(c => !Char.IsWhiteSpace(c), token);
            }
            else
            {
                buffer.BufferTrim(Char.IsWhiteSpace, token);
            }
        }

        public override void Reset()
        {
        }

        #endregion
    }
}
