/*
 * Splits text at the matches of a regular expression and trims each piece when trim characters
 * were given. Split returns only non-empty pieces, while SplitToken pairs each piece with the
 * match text that preceded it. Both walk the full MatchCollection in order, cut at each non-empty
 * match, and leave the text of the last match in LastToken.
 */
using WelmeLio.Core.Text.Parsing.Splitter.Interface;
using WelmeLio.Core.Text.Parsing.Splitter.Model;
using System.Collections.Generic;
using System.Text.RegularExpressions;


namespace WelmeLio.Core.Text.Parsing.Splitter
{
    public class RegexSplitter : ISplitterToken
    {
        public RegexSplitter(string strExpression) : this(strExpression, null) { }
        public RegexSplitter(string strExpression, char[] acTrim)
        {
            // Multiline lets ^ and $ match at line boundaries, and Singleline lets . match
            // newlines. Compiled trades construction time for faster matching.
            RegexOptions options = RegexOptions.Multiline | RegexOptions.Compiled | RegexOptions.Singleline;
            try
            {
                _reMatch = new Regex(strExpression, options);
            }
            catch
            {
                _reMatch = null;
            }
            if (acTrim != null && acTrim.Length > 0)
            {
                _acTrim = acTrim;
            }
        }

        private readonly Regex _reMatch;
        private readonly char[] _acTrim;

        private string _strLastToken = string.Empty;
        public string LastToken
        {
            get { return _strLastToken; }
        }

        public IEnumerable<string> Split(string strSource)
        {
            if (_reMatch == null)
            {
                yield break;
            }
            if (string.IsNullOrEmpty(strSource))
            {
                yield break;
            }
            string strReplace;
            int intPrevious = 0;
            _strLastToken = string.Empty;
            MatchCollection collMatches = _reMatch.Matches(strSource);

            for (int intIndex = 0; intIndex < collMatches.Count; intIndex++)
            {
                Match matchReplace = collMatches[intIndex];
                // Zero-length matches do not cut the text, but they still replace LastToken with
                // an empty string.
                if (matchReplace.Length > 0)
                {
                    strReplace = PostProcess(strSource.Substring(intPrevious, matchReplace.Index - intPrevious));
                    // Empty pieces, such as those between adjacent matches or left after trimming,
                    // are dropped.
                    if (!string.IsNullOrEmpty(strReplace))
                    {
                        yield return strReplace;
                    }
                    intPrevious = matchReplace.Index + matchReplace.Length;
                }
                //  This token is the one that follows the prevous processed string
                //
                _strLastToken = matchReplace.Value;
            }
            // Takes the text after the last cut, which is the whole source when nothing matched.
            strReplace = PostProcess(strSource.Substring(intPrevious, strSource.Length - intPrevious));
            if (!string.IsNullOrEmpty(strReplace))
            {
                yield return strReplace;
            }
        }

        /// <summary>
        /// For the pattern "," on a,,b this yields a with an empty token, an empty piece with ",",
        /// then b with ",". A piece is kept when either it or its preceding token is non-empty.
        /// </summary>
        public IEnumerable<SplitItem> SplitToken(string strSource)
        {
            if (_reMatch == null)
            {
                yield break;
            }
            if (string.IsNullOrEmpty(strSource))
            {
                yield break;
            }
            string strReplace;
            int intPrevious = 0;
            _strLastToken = string.Empty;
            MatchCollection collMatches = _reMatch.Matches(strSource);

            for (int intIndex = 0; intIndex < collMatches.Count; intIndex++)
            {
                Match matchReplace = collMatches[intIndex];
                if (matchReplace.Length > 0)
                {
                    strReplace = PostProcess(strSource.Substring(intPrevious, matchReplace.Index - intPrevious));
                    if (!string.IsNullOrEmpty(_strLastToken) || !string.IsNullOrEmpty(strReplace))
                    {
                        yield return new SplitItem(strReplace, _strLastToken);
                    }
                    intPrevious = matchReplace.Index + matchReplace.Length;
                }
                //  This token is the one that follows the prevous processed string
                //
                _strLastToken = matchReplace.Value;
            }
            strReplace = PostProcess(strSource.Substring(intPrevious, strSource.Length - intPrevious));
            if (!string.IsNullOrEmpty(_strLastToken) || !string.IsNullOrEmpty(strReplace))
            {
                yield return new SplitItem(strReplace, _strLastToken);
            }
        }

        /// <summary>
        /// With trimming on, a null or empty piece becomes an empty string before Trim is reached.
        /// </summary>
        private string PostProcess(string value)
        {
            if (_acTrim == null)
            {
                return value;
            }
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }
            return value.Trim(_acTrim);
        }

    }
}
