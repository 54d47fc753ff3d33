using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using WelmeLio.Core.Text.Scripting.Interfaces;

namespace WelmeLio.Core.Text.Scripting.Parser
{
    /// <summary>
    /// This class is used to parse out 2 different things:  First it parses out string tokens vs exluded
    /// text, secondly it parses out parameters from between the delimiter tokens, such as:
    /// This is a template with an imbedded &lt;%MyToken:Blah(32)%&gt; item!
    /// This code will be parsed as:
    /// [Text] = This is a template with an imbedded
    /// [Token] = MyToken:Blah(32)
    /// [Text] =  item
    /// </summary>
    public class TokenParserRegex : Interfaces.ITokenParser
    {
        private Regex _reTokens;
        /// <summary>
        /// The default pattern wants a letter or '@' right after "&lt;%". The pattern is matched
        /// case-insensitively, so lowercase starts match too.
        /// </summary>
        private string _strTokenExpresion = @"<%([A-Z@].+?)%>";
        private string _strTokenGroup = string.Empty;

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public TokenParserRegex()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:WelmeLio.Core.Text.Scripting.Parser.TokenParserRegex"/> class.
        /// </summary>
        /// <param name="strTokenExpresion">String token expresion.</param>
        public TokenParserRegex(string strTokenExpresion)
        {
            _strTokenExpresion = strTokenExpresion;
        }

        public string OpenToken => "<%";

        public string CloseToken => "%>";

        /// <summary>
        /// Gets or sets the regular expression for this class.
        /// </summary>
        public string TokenExpresion { get { return _strTokenExpresion; } set { if (!Equals(_strTokenExpresion, value)) { _strTokenExpresion = value; _reTokens = null; } } }

        /// <summary>
        /// Gets or sets the regular expression token group.
        /// </summary>
        /// <value>The token group.</value>
        public string TokenGroup { get { return _strTokenGroup; } set { if (!Equals(_strTokenGroup, value)) { _strTokenGroup = value; } } }

        /// <summary>
        /// Parses and expression for it's text and tokens, returning the text and token together.
        /// </summary>
        /// <param name="strExpression">String source.</param>
        /// <returns>enumerable sequence of strings and tokens.</returns>
        public IEnumerable<ParsedPart> GetStringParts(string strExpression)
        {
            if (strExpression == null) yield break;

            string tokenContent = string.Empty;

            MatchCollection mtcTokens;
            int intMark = 0;
            EnsureRegex();
            mtcTokens = _reTokens.Matches(strExpression);

            int intOffset;

            foreach (Match mtcToken in mtcTokens)
            {
                // Text between matches, and before the first match, is emitted only when it is
                // non-empty.
                intOffset = mtcToken.Index - intMark;
                if (intOffset > 0)
                {
                    yield return new ParsedPart()
                    {
                        PartType = ParsedPart.Type.Text,
                        Content = strExpression.Substring(intMark, intOffset),
                    };
                }

                if (mtcToken.Groups.Count > 0)
                {
                    // With no group name, the highest-numbered group that succeeded with a
                    // non-empty value is used, falling back to the whole match. For the default
                    // pattern this is group 1, so "<%Foo%>" gives "Foo".
                    if (string.IsNullOrEmpty(_strTokenGroup))
                    {
                        for (int intGroup = mtcToken.Groups.Count - 1; intGroup >= 0; intGroup--)
                        {
                            var group = mtcToken.Groups[intGroup];
                            if (group.Success && !string.IsNullOrEmpty(group.Value))
                            {
                                tokenContent = group.Value.Trim();
                                break;
                            }
                        }
                    }
                    else
                    {
                        // A group name the pattern lacks gives an empty value, not an error.
                        tokenContent = mtcToken.Groups[_strTokenGroup].Value.Trim();
                    }
                }
                else
                {
                    tokenContent = mtcToken.Value.Trim();
                }
                yield return new ParsedPart()
                {
                    PartType = ParsedPart.Type.Token,
                    Content = tokenContent
                };
                // The mark moves past the whole match, delimiters included, so they never show up
                // in text parts.
                intMark = mtcToken.Index + mtcToken.Length;
            }
            intOffset = strExpression.Length - intMark;
            if (intOffset > 0)
            {
                yield return new ParsedPart()
                {
                    PartType = ParsedPart.Type.Text,
                    Content = strExpression.Substring(intMark, intOffset),
                };
            }
        }

        /// <summary>
        /// Built lazily once per pattern, so construction or a pattern change costs nothing until
        /// the next parse.
        /// </summary>
        private void EnsureRegex()
        {
            if (_reTokens == null)
            {
                _reTokens = new Regex(_strTokenExpresion, RegexOptions.IgnoreCase | RegexOptions.Compiled); // Pre-compile for faster performance
            }
        }
    }
}
