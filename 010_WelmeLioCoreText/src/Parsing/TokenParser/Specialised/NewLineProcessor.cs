/*
 * Normalises line breaks: each single CR, each single LF and each CR/LF or LF/CR pair counts as
 * one break. ProcessString replaces each break with the given symbol, and SplitString uses the
 * breaks to cut the text into lines. Both skip the second character of a pair by reading the
 * newline token's Alternative flag.
 */
using System.Collections.Generic;
using System.Text;
using WelmeLio.Core.Text.Parsing.TokenParser.Tokens;

namespace WelmeLio.Core.Text.Parsing.TokenParser.Specialised
{
    public class NewLineProcessor
    {
        #region Nested type: TokenID

        private enum TokenID
        {
            CRNL
        }
        #endregion

        #region Fields - private

        private readonly MatchProcessor<TokenID> _matchProcessor;
        private readonly NewLineAlternativeToken<TokenID> _newLineToken;
        private readonly string _strNewLineSymbol;
        #endregion

        #region Constructors\Destructors

        public NewLineProcessor(string strNewLineSymbol)
        {
            _strNewLineSymbol = strNewLineSymbol;
            _matchProcessor = new MatchProcessor<TokenID>();
            _newLineToken = new NewLineAlternativeToken<TokenID>(TokenID.CRNL);
            _matchProcessor.Tokens.Add(_newLineToken);
        }
        #endregion

        #region Methods

        public string NewLineSymbol
        {
            get { return _strNewLineSymbol; }
        }

        public string ProcessString(string strSource)
        {
            var sbRet = new StringBuilder();
            foreach (var m in _matchProcessor.ProcessString(strSource))
            {
                sbRet.Append(m.TextValue);
                // The end-of-text match carries the text after the last break and gets no symbol,
                // so "a\r\nb" becomes a, the symbol, then b.
                if (!m.IsEOS() && !_newLineToken.Alternative)
                {
                    sbRet.Append(_strNewLineSymbol);
                }
            }
            return sbRet.ToString();
        }

        public IEnumerable<string> SplitString(string strSource)
        {
            foreach (var m in _matchProcessor.ProcessString(strSource))
            {

                // The flag is read after the match is produced, so it describes the character just
                // matched; for the final match it still reflects the last character read.
                if (!_newLineToken.Alternative)
                {
                    yield return m.TextValue;
                }
            }
        }
        #endregion
    }
}
