using System.Collections.Generic;
using System.Text.RegularExpressions;

using WelmeLio.Core.Text.Serialisation.Scripting.Interfaces;

namespace WelmeLio.Core.Text.Serialisation.Scripting.Parser {
    /// <summary> String parser to identify tokens based upon parsing the string based on a Regex </summary>
    public class TokenParserRegex : ITokenParser {
        private Regex _reTokens;
        /// <summary>
        /// By default a token must start with a letter or '@', case-insensitively, and the lazy
        /// match ends it at the first "%&gt;".
        /// </summary>
        private string _strTokenExpresion = "<%([A-Z@].+?)%>";
        private string _strTokenGroup = string.Empty;

        /// <summary> Create an instance of a String parser to parse tokens based upon a Regex search. </summary>
        public TokenParserRegex() {
        }

        /// <summary> Create an instance of a String parser to parse tokens based upon a Regex search. </summary>
        /// <param name="strTokenExpresion">Expression to use with Regex token matching.</param>
        public TokenParserRegex(string strTokenExpresion) {
            _strTokenExpresion = strTokenExpresion;
        }

        /// <summary> String open character sequence for tokens. </summary>
        public string OpenToken {
            get { return "<%"; }
        }

        /// <summary> String close character sequence for tokens. </summary>
        public string CloseToken {
            get { return "%>"; }
        }

        /// <summary> Expression to use with Regex token matching</summary>
        public string TokenExpresion {
            get { return _strTokenExpresion; }
            set {
                if (!Equals(_strTokenExpresion, value)) {
                    _strTokenExpresion = value;
                    // Clearing the compiled Regex makes the next parse rebuild it from the new
                    // pattern.
                    _reTokens = null;
                }
            }
        }

        /// <summary> Regex grouping index being used to identify the name of the token. </summary>
        public string TokenGroup {
            get { return _strTokenGroup; }
            set {
                if (!Equals(_strTokenGroup, value)) {
                    // A change of group needs no rebuild, because the group is read at match time.
                    _strTokenGroup = value;
                }
            }
        }

        /// <summary> Parse the given string into a series of tokens and text sections </summary>
        /// <param name="strExpression">Expression to parse</param>
        /// <returns>List of parts resuting from parse</returns>
        public IEnumerable<ParsedPart> GetStringParts(string strExpression) {
            if (strExpression == null) {
                yield break;
            }

            var tokenContent = string.Empty;
            MatchCollection mtcTokens;
            var pos = 0;

            //	Ensure we have an expression instance
            EnsureRegex();

            //	Identify the tokens
            mtcTokens = _reTokens.Matches(strExpression);

            //	Each token is an individual Match
            foreach (Match mtcToken in mtcTokens) {
                //	The Match will be of some form other than 
                //	whitespace.  The match then implies that any
                //	previously skipped area is text
                var count = mtcToken.Index - pos;
                // The text between two matches, or before the first one, becomes a Text part only
                // when it is not empty.
                if (count > 0) {
                    yield return new ParsedPart() { PartType = ParsedPart.Type.Text, Content = strExpression.Substring(pos, count) };
                }

                if (mtcToken.Groups.Count > 0) {
                    //	Only grab the token content
                    if (string.IsNullOrEmpty(_strTokenGroup)) {
                        //	Use the last non-empty group as the token content
                        for (var i = mtcToken.Groups.Count - 1; i >= 0; i--) {
                            var grpGroup = mtcToken.Groups[i];
                            if (grpGroup.Success && !string.IsNullOrEmpty(grpGroup.Value)) {
                                tokenContent = grpGroup.Value.Trim();
                                break;
                            }
                        }

                    } else {
                        //	Use only the specified group as the token content
                        tokenContent = mtcToken.Groups[_strTokenGroup].Value.Trim();
                    }
                } else {
                    //	Entire token is the content
                    tokenContent = mtcToken.Value.Trim();
                }

                //	Add the token content
                yield return new ParsedPart() { PartType = ParsedPart.Type.Token, Content = tokenContent };
                // The position moves past the whole match, delimiters included, so they never show
                // up in the text.
                pos = mtcToken.Index + mtcToken.Length;
            }

            //	Grab any remaining bits
            var countFinal = strExpression.Length - pos;
            if (countFinal > 0) {
                yield return new ParsedPart() { PartType = ParsedPart.Type.Text, Content = strExpression.Substring(pos, countFinal) };
            }
        }

        private void EnsureRegex() {
            if (_reTokens == null) {
                // The compiled Regex is built only once per pattern and then reused for every
                // parse.
                _reTokens = new Regex(_strTokenExpresion, RegexOptions.Compiled | RegexOptions.IgnoreCase);
            }
        }
    }
}
