using System;
using System.Text.RegularExpressions;
using System.Text;

namespace WelmeLio.Core.Text.Common
{
    /// <summary>
    /// Utility class to make string searching easier
    /// </summary>
    public class Search
    {
        #region WildCard methods

        /// <summary>
        /// Returns a regular expression object matching the given wildcard expression
        /// </summary>
        /// <param name="strExpression">Wildcard expression to use</param>
        /// <returns>Regular expression equivalent</returns>
        public static Regex WildcardToRegex(string strExpression)
        {
            return new Regex(WildCardToRegexString(strExpression), RegexOptions.IgnoreCase | RegexOptions.Compiled);
        }

        /// <summary>
        /// Returns a regular expression object matching the given wildcard expression
        /// </summary>
        /// <param name="strExpression">Wildcard expression to use</param>
        /// <param name="bOpenEnds">Whether or not the expression should be open ends</param>
        /// <param name="bOpenSpaces">Whether or not the expression should be open spaces</param>
        /// <returns>Regular expression equivalent</returns>
        public static Regex WildcardToRegex(string strExpression, bool bOpenEnds, bool bOpenSpaces)
        {
            return new Regex(WildCardToRegexString(strExpression, bOpenEnds, bOpenSpaces), RegexOptions.IgnoreCase | RegexOptions.Compiled);
        }

        /// <summary>
        /// Converts a wildcard string to a regular expression string
        /// </summary>
        /// <param name="strWildcard">Wild card string</param>
        /// <returns>Regular expression string</returns>
        public static string WildCardToRegexString(string strWildcard)
        {
            return WildCardToRegexString(strWildcard, false, false);
        }

        /// <summary>
        /// Converts a wildcard string to a regular expression string
        /// </summary>
        /// <param name="strWildcard">Wild card string</param>
        /// <param name="bOpenEnds">Whether or not the expression should be open</param>
        /// <param name="bOpenSpaces">Whether or not spaces should be handled in an open manner</param>
        /// <returns>Regular expression string</returns>
        public static string WildCardToRegexString(string strWildcard, bool bOpenEnds, bool bOpenSpaces)
        {
            // An empty pattern matches anything.
            if (strWildcard.Length == 0)
            {
                return ".*";
            }

            StringBuilder sbTransformed = new StringBuilder(strWildcard.Length * 2);

            char cCurrent;
            int intIndex = 0;

            if (bOpenEnds)
            {
                // With open ends the pattern is unanchored, so it may match a substring.
                sbTransformed.Append("(^|.)*");
            }
            else
            {
                sbTransformed.Append("^");
            }

            while (intIndex < strWildcard.Length)
            {
                cCurrent = strWildcard[intIndex++];
                switch (cCurrent)
                {
                    case '*':
                        sbTransformed.Append(".*");
                        break;
                    case '?':
                        sbTransformed.Append('.');
                        break;
                    case '/':
                    case '\\':
                        // Either path separator matches either one, so "a/b" also finds "a\b".
                        sbTransformed.Append(@"[/\\]");
                        break;
                    case '$':
                    case '.':
                    case '(':
                    case ')':
                    case '[':
                    case ']':
                    case '^':
                    case '+':
                    case '{':
                    case '}':
                    case '|':
                        // These metacharacters are escaped so they match literally.
                        sbTransformed.Append('\\');
                        sbTransformed.Append(cCurrent);
                        break;
                    case ' ':
                        if (bOpenSpaces)
                        {
                            // A run of spaces produces one ".*\s+", and a leading space produces
                            // nothing, e.g. "a  b" gives "a.*\s+b".
                            if (intIndex > 1 && strWildcard[intIndex - 2] != ' ')
                            {
                                sbTransformed.Append(".*\\s+");
                            }
                        }
                        else
                        {
                            sbTransformed.Append(cCurrent);
                        }
                        break;
                    default:
                        sbTransformed.Append(cCurrent);
                        break;

                }
            }

            if (bOpenEnds)
            {
                sbTransformed.Append("($|.)*");
            }
            else
            {
                sbTransformed.Append("$");
            }

            return sbTransformed.ToString();
        }

        /// <summary>
        /// Returns the string in a form that Access or Oracle understand.  Note: Not secure against hacking attempts
        /// </summary>
        /// <param name="strWildcard">Wildcard expression</param>
        /// <param name="bOpenEnds">Whether to prepend and append a * to the text</param>
        /// <param name="bOpenSpaces">Whether or not spaces should be handled in an open matter</param>
        /// <returns>A string that can be passed as a query parameter</returns>
        public static string WildCardToSQLString(string strWildcard, bool bOpenEnds, bool bOpenSpaces)
        {
            // An empty pattern returns the match-all LIKE wildcard.
            if (strWildcard.Length == 0)
            {
                return "%";
            }

            StringBuilder sbTransformed = new StringBuilder(strWildcard.Length * 2);

            char cCurrent;
            int intIndex = 0;

            if (bOpenEnds)
            {
                sbTransformed.Append("%");
            }

            while (intIndex < strWildcard.Length)
            {
                cCurrent = strWildcard[intIndex++];
                switch (cCurrent)
                {
                    // This is escaped
                    case '\'':
                        // Single quotes are doubled, as SQL string literals need.
                        sbTransformed.Append("''");
                        break;
                    case '%':
                        // Literal '%', '_' and brackets are wrapped in brackets so LIKE treats
                        // them as text, e.g. "5%" gives "5[%]".
                        sbTransformed.Append("[%]");
                        break;
                    case '*':
                        sbTransformed.Append("%");
                        break;
                    case '?':
                        sbTransformed.Append('_');
                        break;
                    case '[':
                    case ']':
                    case '_':
                        sbTransformed.Append('[');
                        sbTransformed.Append(cCurrent);
                        sbTransformed.Append(']');
                        break;
                    case ' ':
                        if (bOpenSpaces)
                        {
                            if (intIndex > 1 && strWildcard[intIndex - 2] != ' ')
                            {
                                // As in the regex version, a space run collapses to one "% " and a
                                // leading space is dropped.
                                sbTransformed.Append("% ");
                            }
                        }
                        else
                        {
                            sbTransformed.Append(cCurrent);
                        }
                        break;
                    default:
                        sbTransformed.Append(cCurrent);
                        break;
                }
            }

            if (bOpenEnds)
            {
                sbTransformed.Append("%");
            }

            return sbTransformed.ToString();
        }

        #endregion

        #region Access/Oracle ViewFilter

        /// <summary>
        /// Escapes text for usage within a view filter
        /// </summary>
        /// <param name="strSource">The text to process</param>
        /// <param name="bOpenStart">Whether or not to put a * character at the beginning</param>
        /// <param name="bOpenEnd">Whether or not to put a * character at the end</param>
        /// <returns>Filtered string</returns>
        public static string EscapeViewFilter(string strSource, bool bOpenStart, bool bOpenEnd)
        {
            StringBuilder sbEscape = new StringBuilder(strSource.Length + 4);

            char cCurrent;
            int intIndex = 0;

            // The result is already quoted; callers must not add quotes of their own.
            sbEscape.Append("'");

            if (bOpenStart)
            {
                sbEscape.Append("*");
            }

            while (intIndex < strSource.Length)
            {
                cCurrent = strSource[intIndex++];
                switch (cCurrent)
                {
                    case '\'':
                        sbEscape.Append("''");
                        break;
                    case '%':
                    case '*':
                        sbEscape.Append('[');
                        sbEscape.Append(cCurrent);
                        sbEscape.Append(']');
                        break;
                    case '[':
                    case ']':
                        // Brackets are bracket-wrapped, as are '*' and '%'.
                        sbEscape.Append('[');
                        sbEscape.Append(cCurrent);
                        sbEscape.Append(']');
                        break;
                    default:
                        sbEscape.Append(cCurrent);
                        break;
                }
            }

            if (bOpenEnd)
            {
                sbEscape.Append("*");
            }

            sbEscape.Append("'");

            return sbEscape.ToString();
        }

        #endregion

        #region Escape Regular Expressions

        /// <summary>
        /// Escapes a source string for inclusion in a regular expression
        /// </summary>
        /// <param name="strSource">String to escape</param>
        /// <returns>Source with all regular expressions escaped</returns>
        public static string EscapeRegex(string strSource)
        {
            StringBuilder sbResult = new StringBuilder(strSource.Length);
            char cCurrent;
            int intIndex = 0;

            while (intIndex < strSource.Length)
            {
                cCurrent = strSource[intIndex++];
                switch (cCurrent)
                {
                    case '$':
                    case '#':
                    case '(':
                    case ')':
                    case '*':
                    case '?':
                    case '+':
                    case '.':
                    case '[':
                    case '\\':
                    case ']':
                    case '^':
                    case '{':
                    case '|':
                    case '}':
                    case '\t':
                    case '\r':
                    case '\n':
                        // Adds a backslash before each metacharacter; the character itself is
                        // always appended after it, e.g. "a.b" gives "a\.b".
                        sbResult.Append('\\');
                        break;
                }
                sbResult.Append(cCurrent);
            }

            return sbResult.ToString();
        }
        #endregion
    }
}
