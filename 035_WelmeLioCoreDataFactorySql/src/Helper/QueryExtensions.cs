/*
 * Turns search text into SQL Server LIKE patterns and quoted string literals for query building.
 * The one-argument wildcard overloads choose a mode from the text. If the text holds '*' or '.',
 * those are treated as the user's own wildcards. Otherwise the whole text is opened up with '%' at
 * both ends and at each run of blanks. The Query variants wrap the result in single quotes and
 * double embedded quotes, while the Proc variants return the bare pattern without quoting or quote
 * doubling. ToEscapedQueryParam and ToEscapedString only double quotes, with and without the
 * surrounding quotes.
 */
using System.Text;

#pragma warning disable IDE0130

namespace WelmeLio.Core.Data.FactorySql.Helper
{
    public static class QueryExtensions
    {
        /// <summary>
        /// A null source throws NullReferenceException at the Contains call, so only the
        /// two-argument overload tolerates null. For example, "ab*" selects the explicit mode and
        /// "foo bar" selects the open mode.
        /// </summary>
        public static string MakeWildcardQueryParam(this string strSource)
        {
            if (strSource.Contains("*") || strSource.Contains("."))
            {
                return strSource.MakeWildcardQueryParam(false);
            }
            return strSource.MakeWildcardQueryParam(true);
        }

        /// <summary>
        /// A single pass emits LIKE syntax character by character. bSet records that the last thing
        /// written was a '%', so consecutive '*' produce one '%'. bBreak records that the previous
        /// character was a blank or '*', so in open mode a run of blanks yields one '%'. With
        /// bOpenBreaks true, "foo  bar" gives '%foo%bar%'.
        /// </summary>
        public static string MakeWildcardQueryParam(this string strSource, bool bOpenBreaks)
        {
            if (string.IsNullOrEmpty(strSource))
            {
                // Empty or null input becomes the empty literal '' with no wildcard added, even in
                // open mode.
                return "''";
            }
            // The initial capacity covers the two quotes; escapes and added '%' grow the builder
            // as needed.
            StringBuilder mBuilder = new(strSource.Length + 2);
            int index = 0;
            bool bBreak = false, bSet = false;
            mBuilder.Append("'");
            if (bOpenBreaks)
            {
                mBuilder.Append("%");
                bSet = true;
            }
            while (index < strSource.Length)
            {
                char chrNext = strSource[index];
                switch (chrNext)
                {
                    // '*' maps to '%', and a '*' right after one adds nothing because bSet is
                    // still true, so "a**b" gives 'a%b' in explicit mode.
                    case '*':
                        if (!bSet)
                        {
                            mBuilder.Append("%");
                        }
                        bSet = true;
                        bBreak = true;
                        break;
                    // '.' stands for exactly one character, which is LIKE's '_'.
                    case '.':
                        mBuilder.Append("_");
                        bBreak = false;
                        bSet = false;
                        break;
                    // Literal '%' and '_' are bracketed so LIKE matches them as plain characters:
                    // with bOpenBreaks false, "5%" gives '5[%]'.
                    case '%':
                    case '_':
                        mBuilder.Append("[");
                        mBuilder.Append(chrNext);
                        mBuilder.Append("]");
                        bBreak = false;
                        bSet = false;
                        break;
                    // Doubling the quote keeps the surrounding literal closed, so "it's" becomes
                    // 'it''s'.
                    case char cBreak when cBreak.Equals('\'') :
                        mBuilder.Append("''");
                        bBreak = false;
                        bSet = false;
                        break;
                    // In open mode only the first blank of a run writes '%' and the blanks
                    // themselves are dropped; in explicit mode blanks are copied as they are.
                    case '\t':
                    case ' ':
                        if(bOpenBreaks)
                        {
                            if(!bBreak)
                            {
                                mBuilder.Append("%");
                                bSet = true;
                            }
                        }
                        else
                        {
                            mBuilder.Append(chrNext);
                        }
                        bBreak = true;
                        bSet = false;
                        break;
                    default:
                        mBuilder.Append(chrNext);
                        bBreak = false;
                        bSet = false;
                        break;
                }
                ++index;
            }
            // The closing '%' is skipped only when the last character was '*', which already wrote
            // one; in explicit mode no '%' is added at either end.
            if ((bOpenBreaks) & (!bSet))
            {
                mBuilder.Append("%");
            }
            mBuilder.Append("'");
            return mBuilder.ToString();
        }

        /// <summary>
        /// Uses the same mode choice as MakeWildcardQueryParam and throws the same
        /// NullReferenceException on a null source.
        /// </summary>
        public static string MakeWildcardProcParam(this string strSource)
        {
            if (strSource.Contains("*") || strSource.Contains("."))
            {
                return strSource.MakeWildcardProcParam(false);
            }
            return strSource.MakeWildcardProcParam(true);
        }

        /// <summary>
        /// Runs the same state machine as the query version, but writes no surrounding quotes and
        /// leaves single quotes untouched, so the result is the bare pattern. Null or empty input
        /// yields an empty string. In open mode "foo bar" gives %foo%bar%.
        /// </summary>
        public static string MakeWildcardProcParam(this string strSource, bool bOpenBreaks)
        {
            if (string.IsNullOrEmpty(strSource))
            {
                return string.Empty;
            }
            StringBuilder mBuilder = new(strSource.Length + 2);
            int index = 0;
            bool bBreak = false, bSet = false;
            if (bOpenBreaks)
            {
                mBuilder.Append("%");
                bSet = true;
            }
            while (index < strSource.Length)
            {
                char chrNext = strSource[index];
                switch (chrNext)
                {
                    case '*':
                        if (!bSet)
                        {
                            mBuilder.Append("%");
                        }
                        bSet = true;
                        bBreak = true;
                        break;
                    case '.':
                        mBuilder.Append("_");
                        bBreak = false;
                        bSet = false;
                        break;
                    case '%':
                    case '_':
                        mBuilder.Append("[");
                        mBuilder.Append(chrNext);
                        mBuilder.Append("]");
                        bBreak = false;
                        bSet = false;
                        break;
                    case '\t':
                    case ' ':
                        if (bOpenBreaks)
                        {
                            if (!bBreak)
                            {
                                mBuilder.Append("%");
                                bSet = true;
                            }
                        }
                        else
                        {
                            mBuilder.Append(chrNext);
                        }
                        bBreak = true;
                        bSet = false;
                        break;
                    default:
                        mBuilder.Append(chrNext);
                        bBreak = false;
                        bSet = false;
                        break;
                }
                ++index;
            }
            if ((bOpenBreaks) & (!bSet))
            {
                mBuilder.Append("%");
            }
            return mBuilder.ToString();
        }

        /// <summary>
        /// Quotes any text as a SQL string literal with embedded quotes doubled and no wildcard
        /// handling; null or empty input gives ''.
        /// </summary>
        public static string ToEscapedQueryParam(this string strSource)
        {
            if (string.IsNullOrEmpty(strSource))
            {
                return "''";
            }
            StringBuilder mBuilder = new(strSource.Length + 2);
            int index = 0;
            mBuilder.Append("'");
            while (index < strSource.Length)
            {
                char chrNext = strSource[index];
                switch (chrNext)
                {
                    case char cQuote when cQuote.Equals('\'') :
                        mBuilder.Append("''");
                        break;
                    default:
                        mBuilder.Append(chrNext);
                        break;
                }
                ++index;
            }
            mBuilder.Append("'");
            return mBuilder.ToString();

        }

        /// <summary>
        /// Doubles single quotes but adds no surrounding quotes, for text spliced between quotes
        /// the caller writes, as SqlServerDialect does with table names. Null or empty input gives
        /// an empty string.
        /// </summary>
        public static string ToEscapedString(this string strSource)
        {
            if (string.IsNullOrEmpty(strSource))
            {
                return string.Empty;
            }
            StringBuilder mBuilder = new(strSource.Length);
            for(int i = 0; i < strSource.Length; i++)
            {
                char chrNext = strSource[i];
                switch (chrNext)
                {
                    case char cQuote when cQuote.Equals('\''):
                        mBuilder.Append("''");
                        break;
                    default:
                        mBuilder.Append(chrNext);
                        break;
                }
            }
            return mBuilder.ToString();
        }
    }
}
