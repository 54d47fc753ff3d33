/*
 * Splits text into matches by feeding each character to a token collection. Characters pile up in
 * a buffer until an enabled token accepts one; that token's PostMatch then moves its symbol into a
 * token buffer, and the text before it plus the symbol are reported through one shared Match
 * object. After the last character, a final match with no token carries any leftover text.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace WelmeLio.Core.Text.Parsing.TokenParser
{
    public class MatchProcessor<TID>
    {
        #region Fields - private

        private readonly TokenCollection<TID> _tokenCollection = new TokenCollection<TID>();
        private readonly StringBuilder _sbBuffer = new StringBuilder();
        private readonly StringBuilder _sbToken = new StringBuilder();
        /// <summary>
        /// A single instance is reused for every yielded result, so a consumer must read its values
        /// before asking for the next one.
        /// </summary>
        private readonly Match<TID> _matchRet = new Match<TID>();
        #endregion

        #region Methods

        public TokenCollection<TID> Tokens { get { return _tokenCollection; } }

        public IEnumerable<Match<TID>> ProcessString(string sourceText)
        {
            if (string.IsNullOrEmpty(sourceText))
            { 
                yield break;
            }

            using (var reader = new StringReader(sourceText))
            {
                foreach (var m in this.ProcessText(reader))
                {
                    yield return m;
                }
            }
        }

        public IEnumerable<Match<TID>> ProcessText(TextReader textReader)
        {
            int intPos = 0, matchCount = 0;
            _matchRet._ResetSate();
            // Read returns -1 at the end of the text, which becomes U+FFFF as a char and -1 again
            // when cast to short.
            for (char c = (char)textReader.Read(); -1 != (short)c; c = (char)textReader.Read(), intPos++)
            {
                _sbBuffer.Append(c);
                var match = _tokenCollection._ProcessChar(c);
                if (match != null)
                {
                    match.PostMatch(_sbBuffer, _sbToken);
                    // intPos is the index of the character that completed the token, e.g. 2 for
                    // the space in "ab cd".
                    _matchRet._UpdateSate(_sbBuffer.ToString(), _sbToken.ToString(), intPos, match);
                    _sbBuffer.Length = 0;
                    _sbToken.Length = 0;
                    yield return _matchRet;
                    matchCount++;
                }
            }
            // Emitted only when text remains or some token matched, so an empty input yields
            // nothing at all.
            if (0 < _sbBuffer.Length || 0 < matchCount)
            {
                _matchRet._UpdateSate(_sbBuffer.ToString(), _sbToken.ToString(), intPos, null);
                _sbBuffer.Length = 0;
                _sbToken.Length = 0;
                yield return _matchRet;
            }
        }
        #endregion
    }
}
