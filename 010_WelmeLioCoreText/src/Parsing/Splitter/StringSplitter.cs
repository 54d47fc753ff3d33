/*
 * Splits text at literal separator strings found by a MatchProcessor, and trims each piece when
 * trim characters were given. Split emits the text before each separator, while SplitToken pairs
 * each piece with the separator that preceded it. Both record the last separator in LastToken.
 */
using WelmeLio.Core.Text.Parsing.Splitter.Interface;
using WelmeLio.Core.Text.Parsing.Splitter.Model;
using WelmeLio.Core.Text.TokenParser;
using WelmeLio.Core.Text.TokenParser.Tokens;
using System.Collections.Generic;


namespace WelmeLio.Core.Text.Parsing.Splitter
{
    public class StringSplitter : ISplitterToken
    {
        public StringSplitter(string strSeparator) : this(strSeparator, null) { }

        /// <summary>
        /// Adds the separator as given, under key 0.
        /// </summary>
        public StringSplitter(string strSeparator, char[] acTrim)
        {
            _matchProcessor = new MatchProcessor<int>();
            _matchProcessor.Tokens.Add(new StringToken<int>(0, strSeparator));
            if (acTrim != null && acTrim.Length > 0)
            {
                _acTrim = acTrim;
            }
        }

        public StringSplitter(string[] astrSeparators) : this(astrSeparators, null) { }

        /// <summary>
        /// Null or empty separators are skipped, and keys count up only for those kept, so ",", "",
        /// ";" gives keys 0 and 1. A null array throws when the foreach starts.
        /// </summary>
        public StringSplitter(string[] astrSeparators, char[] acTrim)
        {
            int intKey = 0;
            _matchProcessor = new MatchProcessor<int>();
            foreach (string strSeparator in astrSeparators)
            {
                if (!string.IsNullOrEmpty(strSeparator))
                {
                    _matchProcessor.Tokens.Add(new StringToken<int>(intKey, strSeparator));
                    intKey++;
                }
            }
            if (acTrim != null && acTrim.Length > 0)
            {
                _acTrim = acTrim;
            }
        }

        private readonly MatchProcessor<int> _matchProcessor;
        private readonly char[] _acTrim;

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
                    // Pieces between separators are emitted even when empty, so adjacent
                    // separators give an empty string. Only the remainder is skipped when it is
                    // empty.
                    yield return PostProcess(matchToken.TextValue);
                }
                // Holds each match's TokenValue in turn and ends with that of the last match.
                _strLastToken = matchToken.TokenValue;
            }
        }


        /// <summary>
        /// Emits every match's text, including the remainder even when it is empty, paired with the
        /// previous separator. LastToken is updated after the yield, so the pairing lags one match
        /// behind.
        /// </summary>
        public IEnumerable<SplitItem> SplitToken(string strSource)
        {
            _strLastToken = string.Empty;
            foreach (Match<int> matchToken in _matchProcessor.ProcessString(strSource))
            {
                yield return new SplitItem(PostProcess(matchToken.TextValue), _strLastToken);
                _strLastToken = matchToken.TokenValue;
            }
        }

        /// <summary>
        /// Trims only with the configured characters; otherwise the text is returned as is.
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
