using System;
using System.Collections.Generic;
using WelmeLio.Core.Text.Splitter.Interface;
using WelmeLio.Core.Text.Splitter.Model;
using WelmeLio.Core.Text.TokenParser;
using WelmeLio.Core.Text.TokenParser.Tokens;

namespace WelmeLio.Core.Text.Splitter
{
    /// <summary>
    /// Splits a string on one or more separator strings. Pieces are produced lazily, so LastToken
    /// and the trimming apply only as the caller enumerates.
    /// </summary>
    public class StringSplitter : ISplitterToken
    {
        private readonly MatchProcessor<int> _matchProcessor;
        private readonly char[] _acTrim;
        private string _strLastToken = String.Empty;

        /// <summary>
        ///     Create a splitter that returns elements between (but not includeing) the separator strings
        /// </summary>
        /// <param name="strSeparator"></param>
        public StringSplitter(string strSeparator)
            : this(strSeparator, (char[]) null)
        {
        }

        /// <summary>
        ///     Create a splitter that returns elements between (but not includeing) the separator strings and then trims the
        ///     specified character list from each string
        /// </summary>
        /// <param name="strSeparator"></param>
        /// <param name="acTrim"></param>
        public StringSplitter(string strSeparator, char[] acTrim)
        {
            _matchProcessor = new MatchProcessor<int>();
            // A single separator always gets token index 0.
            _matchProcessor.Tokens.Add(new StringToken<int>(0, strSeparator));

            // Trim(char[]) with a null or empty array trims whitespace, so only a non-empty list
            // is kept. Otherwise PostProcess would strip whitespace the caller never asked for.
            if (acTrim != null && acTrim.Length > 0)
            {
                _acTrim = acTrim;
            }
        }

        /// <summary>
        ///     Construct a splitter to returns elements between (but not includeing) any of the separator strings
        /// </summary>
        /// <param name="astrSeparators"></param>
        public StringSplitter(string[] astrSeparators)
            : this(astrSeparators, (char[]) null)
        {
        }

        /// <summary>
        ///     Construct a splitter to returns elements between (but not includeing) any of the separator strings and then trims
        ///     the specified character list from each string
        /// </summary>
        /// <param name="astrSeparators"></param>
        /// <param name="acTrim"></param>
        public StringSplitter(string[] astrSeparators, char[] acTrim)
        {
            int index = 0;
            _matchProcessor = new MatchProcessor<int>();

            foreach (string str in astrSeparators)
            {
                // Null or empty separators are skipped and the index advances only for kept ones,
                // so indexes stay consecutive. For example, {",", "", ";"} gives indexes 0 and 1.
                if (string.IsNullOrEmpty(str))
                {
                    continue;
                }

                _matchProcessor.Tokens.Add(new StringToken<int>(index, str));
                index++;
            }

            if (acTrim != null && acTrim.Length > 0)
            {
                _acTrim = acTrim;
            }
        }

        public string LastToken
        {
            get { return _strLastToken; }
        }

        public IEnumerable<string> Split(string strSource)
        {
            // Reset on every call, so LastToken reflects only the current enumeration.
            _strLastToken = String.Empty;

            foreach (Match<int> m in _matchProcessor.ProcessString(strSource))
            {
                // An empty final piece after a trailing separator is dropped. Empty pieces between
                // two adjacent separators are still returned.
                if (m.IsEOS())
                {
                    if (!string.IsNullOrEmpty(m.TextValue))
                    {
                        yield return PostProcess(m.TextValue);
                    }
                }
                else
                {
                    yield return PostProcess(m.TextValue);
                }

                // Updated after the yield, so while the caller handles a piece, LastToken is still
                // the separator before it.
                _strLastToken = m.TokenValue;
            }
        }

        public IEnumerable<SplitItem> SplitToken(string strSource)
        {
            _strLastToken = String.Empty;

            foreach (Match<int> m in _matchProcessor.ProcessString(strSource))
            {
                // Unlike Split, the final piece is returned even when empty. Each piece is paired
                // with the separator that preceded it, which is empty for the first piece.
                yield return new SplitItem(PostProcess(m.TextValue), _strLastToken);
                _strLastToken = m.TokenValue;
            }
        }

        private string PostProcess(string value)
        {
            return _acTrim == null ? value : value.Trim(_acTrim);
        }
    }
}
