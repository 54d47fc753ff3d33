/*
 * Token that fires on one fixed character and keeps no state between characters.
 */
using System.Text;
using WelmeLio.Core.Text.Parsing.TokenParser.Extensions;

namespace WelmeLio.Core.Text.Parsing.TokenParser.Tokens
{
    public class CharToken<TID> : TokenBase<TID>
    {
        #region Fields - private

        private readonly char _cMatch;

        #endregion

        #region Properties

        public override int Length { get { return 1; } }

        #endregion

        #region Methods

        public CharToken(TID tID, char cMatch) : base(tID)
        {
            _cMatch = cMatch;
        }

        public override bool ProcessChar(char cProcess)
        {
            return (_cMatch == cProcess);
        }

        /// <summary>
        /// Drops the matched character from the buffer and appends the pattern character to the
        /// token, which is the same character because ProcessChar required equality.
        /// </summary>
        public override void PostMatch(StringBuilder buffer, StringBuilder token)
        {
            buffer.BufferTrim(1);
            token.Append(_cMatch);
        }

        public override void Reset()
        {
        }

        #endregion
    }
}
