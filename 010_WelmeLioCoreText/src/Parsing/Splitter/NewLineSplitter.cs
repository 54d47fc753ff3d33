/*
 * Splits text into lines using a MatchProcessor whose only token is a NewLineAlternativeToken, and
 * trims each line when trim characters were given. For each match, the text before it is emitted
 * unless the token reports Alternative, and LastToken records the separator to report. Split and
 * SplitToken share the LastToken field, so it reflects whichever enumeration ran last.
 */
using WelmeLio.Core.Text.Parsing.Splitter.Interface;
using WelmeLio.Core.Text.Parsing.Splitter.Model;
using WelmeLio.Core.Text.TokenParser;
using WelmeLio.Core.Text.TokenParser.Tokens;
using System.Collections.Generic;


namespace WelmeLio.Core.Text.Parsing.Splitter
{
    public class NewLineSplitter : ISplitterToken
    {
        public NewLineSplitter() : this(null, "\n") { }
        public NewLineSplitter(string newLineToken) : this(null, newLineToken) { }
        public NewLineSplitter(char[] acTrim) : this(acTrim, "\n") { }
        /// <summary>
        /// A null or empty trim array leaves _acTrim null, which turns trimming off. The newline
        /// string only affects what LastToken reports; matching is done by the token alone.
        /// </summary>
        public NewLineSplitter(char[] acTrim, string newLineToken)
        {
            _matchProcessor = new MatchProcessor<int>();
            _newLineToken = new NewLineAlternativeToken<int>(0);
            _matchProcessor.Tokens.Add(_newLineToken);
            if (acTrim != null && acTrim.Length > 0)
            {
                _acTrim = acTrim;
            }
            _strNewLineToken = newLineToken;
        }

        private readonly MatchProcessor<int> _matchProcessor;
        private readonly NewLineAlternativeToken<int> _newLineToken;
        private readonly char[] _acTrim;
        private readonly string _strNewLineToken;

        public string NewLineToken { get { return _strNewLineToken; } }

        private string _strLastToken = string.Empty;
        public string LastToken
        {
            get { return _strLastToken; }
        }

        public IEnumerable<string> Split(string strSource)
        {
            _strLastToken = string.Empty;
            foreach (Match<int> matchToken in _matchProcessor.ProcessString(strSource))
            {
                if (matchToken.IsEOS())
                {
                    //  output remainder EOS
                    //
                    if (!string.IsNullOrEmpty(matchToken.TextValue))
                    {
                        yield return PostProcess(matchToken.TextValue);
                    }
                }
                else
                {
                    //  Remove EOL, but not DOS
                    //
                    if (!_newLineToken.Alternative)
                    {
                        yield return PostProcess(matchToken.TextValue);
                    }

                }
                // When a newline string is configured, as the default "\n" is, it replaces the
                // matched text, so LastToken does not depend on what was matched. With a null or
                // empty string, the match's TokenValue is kept.
                _strLastToken = string.IsNullOrEmpty(_strNewLineToken) ? matchToken.TokenValue : _strNewLineToken;
            }
        }

        /// <summary>
        /// Does not test IsEOS, so the last match's text is emitted even when it is empty, subject
        /// only to the Alternative check. Each piece is paired with the separator that preceded it,
        /// which is empty for the first piece.
        /// </summary>
        public IEnumerable<SplitItem> SplitToken(string strSource)
        {
            _strLastToken = string.Empty;
            foreach (Match<int> matchToken in _matchProcessor.ProcessString(strSource))
            {
                //  Remove EOL, but not DOS
                //
                if (!_newLineToken.Alternative)
                {
                    yield return new SplitItem(PostProcess(matchToken.TextValue), _strLastToken);
                }
                _strLastToken = string.IsNullOrEmpty(_strNewLineToken) ? matchToken.TokenValue : _strNewLineToken;
            }
        }

        /// <summary>
        /// Trims only with the configured characters; without them the text is returned unchanged.
        /// </summary>
        private string PostProcess(string value)
        {
            if (_acTrim == null)
            {
                return value;
            }
            return value.Trim(_acTrim);
        }

    }
}
