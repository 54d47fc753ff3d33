/*
 * Token that fires on every CR and LF with no pairing, so CR LF gives two matches; PostMatch moves
 * the trailing run of line-break characters into the token.
 */
using System.Text;
using WelmeLio.Core.Text.Parsing.TokenParser.Extensions;

namespace WelmeLio.Core.Text.Parsing.TokenParser.Tokens
{
    public class NewLineToken<TID> : TokenBase<TID>
    {
        #region Properties

        public override int Length { get { return 1; } }


        #endregion

        #region Methods

        public NewLineToken(TID tID) : base(tID)
        {
        }

        public override bool ProcessChar(char cProcess)
        {
            return ('\r' == cProcess || '\n' == cProcess);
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
