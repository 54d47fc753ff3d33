/*
 * Turns search text into SQL LIKE patterns and doubles single quotes for SQL string literals. Both
 * pairs of Make*Param methods apply the same translation: '*' becomes '%', '.' becomes '_', and
 * literal '%' and '_' are bracketed as [%] and [_]. In open-breaks mode the pattern starts with
 * '%', each run of spaces or tabs becomes one '%', and a trailing '%' is added. The one-argument
 * overloads pick the mode, and the Query variants also quote the result and double apostrophes.
 */
using System;
using System.Text;

namespace WelmeLio.Core.Data.Persistance.Helper
{
    public static class QueryExtensions
    {
        public static string MakeWildcardQueryParam(this string strSource)
        {
            // Text with any '*' or '.' is taken as an explicit pattern and keeps its whitespace.
            // Other text gets open breaks. A null string throws here because of the Contains call.
            if (strSource.Contains("*") || strSource.Contains("."))
            {
                // Example: "a*b" gives "'a%b'", and "a b" without open breaks gives "'a b'".
                return strSource.MakeWildcardQueryParam(false);
            }
            // Example: "john smith" gives "'%john%smith%'".
            return strSource.MakeWildcardQueryParam(true);
        }

        public static string MakeWildcardQueryParam(this string strSource, bool bOpenBreaks)
        {
            string result;
            checked
            {
                if (string.IsNullOrEmpty(strSource))
                {
                    // Null or empty input gives the empty SQL literal.
                    result = "''";
                }
                else
                {
                    // The capacity is only a starting size; the builder grows when brackets or
                    // doubled quotes make the output longer.
                    StringBuilder stringBuilder = new StringBuilder(strSource.Length + 2);
                    int i = 0;
                    bool bInBreak = false;
                    bool bWildcard = false;
                    stringBuilder.Append("'");
                    // The leading '%' counts as a wildcard, but the first character always clears
                    // the flag again.
                    if (bOpenBreaks)
                    {
                        stringBuilder.Append("%");
                        bWildcard = true;
                    }
                    while (i < strSource.Length)
                    {
                        char c = strSource[i];
                        switch (c)
                        {
                            case '\t':
                            case ' ':
                                if (bOpenBreaks)
                                {
                                    // bInBreak makes a run of whitespace produce one '%': "a  b"
                                    // gives "'%a%b%'".
                                    if (!bInBreak)
                                    {
                                        stringBuilder.Append("%");
                                        bWildcard = true;
                                    }
                                }
                                else
                                {
                                    stringBuilder.Append(c);
                                }
                                bInBreak = true;
                                // Whitespace clears bWildcard even after it appended '%', so text
                                // that ends in a space still receives the trailing '%'.
                                bWildcard = false;
                                break;
                            case '%':
                            case '_':
                                // Brackets make a literal percent or underscore match itself
                                // instead of acting as a wildcard.
                                stringBuilder.Append("[");
                                stringBuilder.Append(c);
                                stringBuilder.Append("]");
                                bInBreak = false;
                                bWildcard = false;
                                break;
                            default:
                                if (c != '\'')
                                {
                                    switch (c)
                                    {
                                        case '*':
                                            // A run of asterisks collapses into one '%': "a**b"
                                            // gives "'a%b'".
                                            if (!bWildcard)
                                            {
                                                stringBuilder.Append("%");
                                            }
                                            bWildcard = true;
                                            bInBreak = true;
                                            break;
                                        case '.':
                                            stringBuilder.Append("_");
                                            bInBreak = false;
                                            bWildcard = false;
                                            break;
                                        default:
                                            stringBuilder.Append(c);
                                            bInBreak = false;
                                            bWildcard = false;
                                            break;
                                    }
                                }
                                else
                                {
                                    // Doubles the apostrophe so it stays inside the quoted
                                    // literal: "it's" gives "'it''s'".
                                    stringBuilder.Append("''");
                                    bInBreak = false;
                                    bWildcard = false;
                                }
                                break;
                        }
                        i++;
                    }
                    // With open breaks, the trailing '%' is skipped only when the last character
                    // was '*', because only that case leaves bWildcard set at the end.
                    if (bOpenBreaks & !bWildcard)
                    {
                        stringBuilder.Append("%");
                    }
                    stringBuilder.Append("'");
                    result = stringBuilder.ToString();
                }
                return result;
            }
        }

        /// <summary>
        /// Picks the mode with the same '*' or '.' test as MakeWildcardQueryParam, but returns an
        /// unquoted pattern.
        /// </summary>
        public static string MakeWildcardParam(this string strSource)
        {
            if (strSource.Contains("*") || strSource.Contains("."))
            {
                return strSource.MakeWildcardParam(false);
            }
            return strSource.MakeWildcardParam(true);
        }

        /// <summary>
        /// Uses the same translation as the quoted version, but adds no surrounding quotes and
        /// leaves apostrophes as they are.
        /// </summary>
        public static string MakeWildcardParam(this string strSource, bool bOpenBreaks)
        {
            string result;
            checked
            {
                if (string.IsNullOrEmpty(strSource))
                {
                    // Null or empty input gives an empty string, not a quoted literal.
                    result = string.Empty;
                }
                else
                {
                    // Example: "john smith" with open breaks gives "%john%smith%".
                    StringBuilder stringBuilder = new StringBuilder(strSource.Length + 2);
                    int i = 0;
                    bool bInBreak = false;
                    bool bWildcard = false;
                    if (bOpenBreaks)
                    {
                        stringBuilder.Append("%");
                        bWildcard = true;
                    }
                    while (i < strSource.Length)
                    {
                        char c = strSource[i];
                        switch (c)
                        {
                            case '\t':
                            case ' ':
                                if (bOpenBreaks)
                                {
                                    if (!bInBreak)
                                    {
                                        stringBuilder.Append("%");
                                        bWildcard = true;
                                    }
                                }
                                else
                                {
                                    stringBuilder.Append(c);
                                }
                                bInBreak = true;
                                bWildcard = false;
                                break;
                            case '%':
                            case '_':
                                stringBuilder.Append("[");
                                stringBuilder.Append(c);
                                stringBuilder.Append("]");
                                bInBreak = false;
                                bWildcard = false;
                                break;
                            default:
                                // Apostrophes fall through to the plain append unchanged.
                                if (c != '*')
                                {
                                    if (c != '.')
                                    {
                                        stringBuilder.Append(c);
                                        bInBreak = false;
                                        bWildcard = false;
                                    }
                                    else
                                    {
                                        stringBuilder.Append("_");
                                        bInBreak = false;
                                        bWildcard = false;
                                    }
                                }
                                else
                                {
                                    // Consecutive asterisks add only one '%'.
                                    if (!bWildcard)
                                    {
                                        stringBuilder.Append("%");
                                    }
                                    bWildcard = true;
                                    bInBreak = true;
                                }
                                break;
                        }
                        i++;
                    }
                    // As in the quoted version, the trailing '%' is skipped only after a final
                    // '*'.
                    if (bOpenBreaks & !bWildcard)
                    {
                        stringBuilder.Append("%");
                    }
                    result = stringBuilder.ToString();
                }
                return result;
            }
        }

        /// <summary>
        /// Makes a quoted SQL string literal with no wildcard handling: "it's" gives "'it''s'", and
        /// null or empty gives "''".
        /// </summary>
        public static string ToEscapedQueryParam(this string strSource)
        {
            string result;
            checked
            {
                if (string.IsNullOrEmpty(strSource))
                {
                    result = "''";
                }
                else
                {
                    StringBuilder stringBuilder = new StringBuilder();
                    int i = 0;
                    stringBuilder.Append("'");
                    while (i < strSource.Length)
                    {
                        char c = strSource[i];
                        if (c != '\'')
                        {
                            stringBuilder.Append(c);
                        }
                        else
                        {
                            stringBuilder.Append("''");
                        }
                        i++;
                    }
                    stringBuilder.Append("'");
                    result = stringBuilder.ToString();
                }
                return result;
            }
        }

        /// <summary>
        /// Doubles apostrophes without adding quotes: "it's" gives "it''s", and null or empty gives
        /// an empty string.
        /// </summary>
        public static string ToEscapedString(this string strSource)
        {
            string result;
            checked
            {
                if (string.IsNullOrEmpty(strSource))
                {
                    result = string.Empty;
                }
                else
                {
                    StringBuilder stringBuilder = new StringBuilder();
                    for (int i = 0; i < strSource.Length; i++)
                    {
                        char c = strSource[i];
                        if (c != '\'')
                        {
                            stringBuilder.Append(c);
                        }
                        else
                        {
                            stringBuilder.Append("''");
                        }
                    }
                    result = stringBuilder.ToString();
                }
                return result;
            }
        }
    }
}
