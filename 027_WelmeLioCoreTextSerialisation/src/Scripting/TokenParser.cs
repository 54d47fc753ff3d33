/*
 * Finds tokens in text with a regular expression; by default these are '<%...%>' markers whose
 * content starts with a letter or '@', matched without regard to case. GetStringTokens yields only
 * the token contents, while GetStringParts splits the whole text into alternating Text and Token
 * parts in source order. The Regex is built on first use and rebuilt after TokenExpresion changes.
 */
using System.Text.RegularExpressions;
using System.Collections.Generic;

using WelmeLio.Core.Text.Serialisation.Scripting.Interfaces;

namespace WelmeLio.Core.Text.Serialisation.Scripting
{
    public class TokenParser : ITokenParser
    {
        public TokenParser()
        {
        }

        public TokenParser(string strTokenExpresion)
        {
            _strTokenExpresion = strTokenExpresion;
        }

        public string TokenExpresion
        {
            get { return _strTokenExpresion; }
            set
            {
                if (Equals(_strTokenExpresion, value) == false)
                {
                    _strTokenExpresion = value;
                    // Dropping the cached Regex makes the next parse compile the new pattern; a
                    // null pattern makes that Regex constructor throw.
                    _reTokens = null;
                }
            }
        }

        /// <summary>
        /// Name of the capture group that holds a token's content in GetStringParts; empty means
        /// the last non-empty group is used.
        /// </summary>
        public string TokenGroup
        {
            get { return _strTokenGroup; }
            set
            {
                if (Equals(_strTokenGroup, value) == false)
                {
                    _strTokenGroup = value;
                }
            }
        }

        public IEnumerable<string> GetStringTokens(string strExpression)
        {
            EnsureRegex();

            var mtches = _reTokens.Matches(strExpression);
            foreach (Match mtch in mtches)
            {
                string strGroup;

                if (mtch.Groups.Count > 0)
                {
                    // Takes the highest-numbered group, trimmed. With the default pattern that is
                    // group 1, so '<%Name %>' yields 'Name'.
                    strGroup = mtch.Groups[mtch.Groups.Count - 1].Value.Trim();
                }
                else
                {
                    strGroup = mtch.Value.Trim();
                }

                yield return strGroup;
            };
        }

        public IEnumerable<ParsedPart> GetStringParts(string strExpression)
        {
            var resolvePart = new ParsedPart();
            var intPrev = 0;

            EnsureRegex();

            var mtches = _reTokens.Matches(strExpression);
            foreach (Match mtchToken in mtches)
            {
                // Text between the previous match's end and this match becomes a Text part;
                // adjacent tokens produce no Text part between them.
                var intLength = mtchToken.Index - intPrev;
                if (0 < intLength)
                {
                    resolvePart.PartType = ParsedPart.Type.Text;
                    resolvePart.Content = strExpression.Substring(intPrev, intLength);
                    
                    yield return resolvePart;
                }

                resolvePart.PartType = ParsedPart.Type.Token;
                if (mtchToken.Groups.Count > 0)
                {
                    if (string.IsNullOrEmpty(_strTokenGroup))
                    {
                        // Groups are scanned from the highest number down to group 0. The whole
                        // match is used only when every other group failed or is empty.
                        for (var intGroup = mtchToken.Groups.Count - 1; 0 <= intGroup; intGroup--)
                        {
                            var group = mtchToken.Groups[intGroup];
                            if (group.Success && string.IsNullOrEmpty(group.Value) == false) 
                            {
                                resolvePart.Content = group.Value.Trim();

                                break;
                            }
                        }
                    }
                    else
                    {
                        // A group name absent from the pattern gives an empty Value, so the token
                        // content is then an empty string.
                        resolvePart.Content = mtchToken.Groups[_strTokenGroup].Value.Trim();
                    }
                }
                else
                {
                    resolvePart.Content = mtchToken.Value.Trim();
                }

                yield return resolvePart;

                // Marks where the next Text part starts. For 'Hi <%Name%>!', the match at 3 with
                // length 9 sets it to 12, leaving '!' as the final Text.
                intPrev = mtchToken.Index + mtchToken.Length;
            };

            var intFinalLength = strExpression.Length - intPrev;
            if (0 < intFinalLength)
            {
                resolvePart.PartType = ParsedPart.Type.Text;
                resolvePart.Content = strExpression.Substring(intPrev, intFinalLength);
                
                yield return resolvePart;
            }
        }

        #region [Internal...]

        private void EnsureRegex()
        {
            if (_reTokens == null)
            {
                _reTokens = new Regex(_strTokenExpresion, RegexOptions.IgnoreCase | RegexOptions.Compiled);
            }
        }

        #endregion

        #region [Members...]

        private Regex _reTokens;
        /// <summary>
        /// In the default pattern, group 1 is the token content, matched lazily up to the first
        /// '%&gt;'.
        /// </summary>
        private string _strTokenExpresion = @"<%([A-Z@].+?)%>";
        private string _strTokenGroup = string.Empty;

        #endregion
    }
}
