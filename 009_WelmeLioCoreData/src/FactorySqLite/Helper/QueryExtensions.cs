using System;
using System.Text;

namespace WelmeLio.Core.Data.FactorySqLite.Helper
{
    public static class QueryExtensions
    {
        /// <summary>
        /// Returns a copy of this String converted to an escaped query string,
        /// with optional support for wildcard character matching.
        /// </summary>
        /// <param name="strSource">This query</param>
        /// <returns>The transformed query string.</returns>
        public static string MakeWildcardQueryParam(this string strSource)
        {
            // Input already holding '*' or '.' is taken as an explicit pattern, so spaces are kept
            // literally; otherwise spaces become open breaks.
            return strSource.Contains("*") || strSource.Contains(".") ? strSource.MakeWildcardQueryParam(false) : strSource.MakeWildcardQueryParam(true);
        }

        /// <summary>
        /// Returns a copy of this String converted to an escaped query string,
        /// with optional support for wildcard character matching.
        /// </summary>
        /// <param name="strSource"> This query </param>
        /// <param name="bOpenBreaks"> True to treat spaces and tabs as open word breaks. </param>
        /// <returns>The transformed query string.</returns>
        public static string MakeWildcardQueryParam(this string strSource, bool bOpenBreaks)
        {
            // Null or empty input yields an empty quoted literal, not a match-all pattern.
            if (string.IsNullOrEmpty(strSource))
                return "''";

            var sbUpdate = new StringBuilder(strSource.Length + 2);
            var ndx = 0;
            bool bLastBreak = false;
            bool bLastWildcard = false;
            sbUpdate.Append("'");
            // With open breaks the pattern starts with '%', so matches may begin anywhere, e.g.
            // "ab cd" gives '%ab%cd%'.
            if (bOpenBreaks)
            {
                sbUpdate.Append("%");
                bLastWildcard = true;
            }
            while (ndx < strSource.Length)
            {
                char ch = strSource[ndx];
                switch (ch)
                {
                    case '*':
                        // Runs of '*' collapse to one '%', e.g. "a**b" gives 'a%b'.
                        if (!bLastWildcard)
                            sbUpdate.Append("%");
                        bLastWildcard = true;
                        // Marking a break here stops a following space from adding a second '%'.
                        bLastBreak = true;
                        break;
                    case '.':
                        sbUpdate.Append("_");
                        bLastBreak = false;
                        bLastWildcard = false;
                        break;
                    case '%':
                    case '_':
                        // Literal '%' and '_' are wrapped in brackets, e.g. "5%" gives '5[%]'.
                        sbUpdate.Append("[");
                        sbUpdate.Append(ch);
                        sbUpdate.Append("]");
                        bLastBreak = false;
                        bLastWildcard = false;
                        break;
                    case '\'':
                        // Doubling the quote keeps it inside the SQL string literal this method
                        // builds.
                        sbUpdate.Append("''");
                        bLastBreak = false;
                        bLastWildcard = false;
                        break;
                    case '\t': // tab
                    case ' ': // space
                        if (bOpenBreaks)
                        {
                            // Consecutive spaces and tabs yield a single '%'.
                            if (!bLastBreak)
                            {
                                sbUpdate.Append("%");
                                bLastWildcard = true;
                            }
                        }
                        else
                        {
                            sbUpdate.Append(ch);
                        }
                        bLastBreak = true;
                        bLastWildcard = false;
                        break;
                    default:
                        sbUpdate.Append(ch);
                        bLastBreak = false;
                        bLastWildcard = false;
                        break;
                }
                ndx++;
            }
            // Appends a closing '%' unless the text already ended on one.
            if (((bOpenBreaks == true) && (bLastWildcard == false)))
            {
                sbUpdate.Append("%");
            }
            sbUpdate.Append("'");
            return sbUpdate.ToString();
        }

        /// <summary>
        /// Returns a copy of this String converted to an escaped query string,
        /// with optional support for wildcard character matching.
        /// </summary>
        /// <param name="strSource">This query</param>
        /// <returns>The transformed query string.</returns>
        public static string MakeWildcardProcParam(this string strSource)
        {
            // Same pattern choice as MakeWildcardQueryParam, for values bound as parameters.
            return strSource.Contains("*") || strSource.Contains(".") ? strSource.MakeWildcardProcParam(false) : strSource.MakeWildcardProcParam(true);
        }

        /// <summary>
        /// Returns a copy of this String converted to an escaped query string,
        /// with optional support for wildcard character matching.
        /// </summary>
        /// <param name="strSource"> This query </param>
        /// <param name="bOpenBreaks"> True to treat spaces and tabs as open word breaks. </param>
        /// <returns>The transformed query string.</returns>
        public static string MakeWildcardProcParam(this string strSource, bool bOpenBreaks)
        {
            // Empty input returns an empty string, not '%', so it matches no non-empty values.
            if (string.IsNullOrEmpty(strSource))
                return string.Empty;

            var sbUpdate = new StringBuilder(strSource.Length + 2);
            var ndx = 0;
            bool bLastBreak = false;
            bool bLastWildcard = false;
            if (bOpenBreaks)
            {
                sbUpdate.Append("%");
                bLastWildcard = true;
            }
            while (ndx < strSource.Length)
            {
                char ch = strSource[ndx];
                switch (ch)
                {
                    case '*':
                        if (!bLastWildcard)
                            sbUpdate.Append("%");
                        bLastWildcard = true;
                        bLastBreak = true;
                        break;
                    case '.':
                        sbUpdate.Append("_");
                        bLastBreak = false;
                        bLastWildcard = false;
                        break;
                    case '%':
                    case '_':
                        sbUpdate.Append("[");
                        sbUpdate.Append(ch);
                        sbUpdate.Append("]");
                        bLastBreak = false;
                        bLastWildcard = false;
                        break;
                    case '\t': // tab
                    case ' ': // space
                        if (bOpenBreaks)
                        {
                            if (!bLastBreak)
                            {
                                sbUpdate.Append("%");
                                bLastWildcard = true;
                            }
                        }
                        else
                        {
                            sbUpdate.Append(ch);
                        }
                        bLastBreak = true;
                        bLastWildcard = false;
                        break;
                    default:
                        sbUpdate.Append(ch);
                        bLastBreak = false;
                        bLastWildcard = false;
                        break;
                }
                ndx++;
            }
            if (((bOpenBreaks == true) && (bLastWildcard == false)))
            {
                sbUpdate.Append("%");
            }
            return sbUpdate.ToString();
        }

        /// <summary>
        /// Returns a copy of this String converted to a safe query string.
        /// This isn't exactly secure, but prevents users from breaking apostrophes
        /// and wrong-ing ampersands in their query strings and execution parameters. :)
        /// </summary>
        /// <param name="strSource"> This query </param>
        /// <returns>The transformed query string.</returns>
        public static string ToEscapedQueryParam(this string strSource)
        {
            // Null or empty yields '' so the result is always a complete SQL literal.
            if (string.IsNullOrEmpty(strSource))
                return "''";

            var sbUpdate = new StringBuilder(strSource.Length + 2);
            var ndx = 0;
            sbUpdate.Append("'");
            while (ndx < strSource.Length)
            {
                var ch = strSource[ndx];
                switch (ch)
                {
                    // Only single quotes are escaped; every other character is copied as is.
                    case '\'':
                        sbUpdate.Append("''");
                        break;
                    default:
                        sbUpdate.Append(ch);
                        break;
                }
                ndx++;
            }
            sbUpdate.Append("'");
            return sbUpdate.ToString();
        }

        /// <summary>
        /// Returns a copy of this String converted to an safe query string.
        /// This isn't exactly secure, but prevents users from breaking apostrophes
        /// and wrong-ing ampersands in their query strings and execution parameters. :)
        /// </summary>
        /// <param name="strSource"> This query </param>
        /// <returns>The transformed query string.</returns>
        public static string ToEscapedString(this string strSource)
        {
            // Same quote doubling as ToEscapedQueryParam but without the enclosing quotes, for
            // text placed inside an existing literal.
            if (string.IsNullOrEmpty(strSource))
                return string.Empty;

            var sbUpdate = new StringBuilder(strSource.Length);
            for (var ndx = 0; ndx < strSource.Length; ++ndx)
            {
                var ch = strSource[ndx];
                switch (ch)
                {
                    case '\'':
                        sbUpdate.Append("''");
                        break;
                    default:
                        sbUpdate.Append(ch);
                        break;
                }
            }
            return sbUpdate.ToString();
        }
    }

}
