/*
 * Turns search terms into bracket-escaped LIKE patterns and escapes apostrophes for SQL string
 * literals. The Query-named methods emit a finished literal wrapped in single quotes with
 * apostrophes doubled, while MakeWildcardParam and ToEscapedString produce the same text without
 * quotes. Each single-argument wildcard overload picks the mode: a term containing '*' or '.' is
 * read as an explicit pattern, and any other term has its whitespace turned into wildcards so it
 * matches anywhere. Every method is a stateless single pass over the characters.
 */
using System;
using System.Text;

namespace WelmeLio.Core.Data.Helper
{
    public static class QueryExtensions
    {
        // Converts an incoming search term into STRING for a LIKE clause.
        public static string MakeWildcardQueryParam(this string strSource)
        {
            // Any '*' or '.' turns open breaks off, so "A*b.c" keeps its explicit wildcards and
            // gives 'A%b_c', while "red car" gives '%red%car%'. A null source throws here from
            // Contains, before the overload's null check is reached.
            if (strSource.Contains("*") || strSource.Contains("."))
                return MakeWildcardQueryParam(strSource, false);
            else
                return MakeWildcardQueryParam(strSource, true);

        }
        public static string MakeWildcardQueryParam(this string strSource, bool bOpenBreaks)
        {

            // Handle Empty String
            if (string.IsNullOrEmpty(strSource)) return "''";

            // The capacity covers the source plus the two quotes, and escapes grow the builder
            // past it.
            StringBuilder strBuilder = new StringBuilder((strSource.Length + 2));

            int i = 0;
            // presentIsWildCard marks that the last source character was '*' or whitespace, so a
            // run of spaces yields one %. prevIsWildCard marks that the last appended character is
            // a % from the opening or a '*', so star runs collapse and the closing % is not
            // doubled.
            bool presentIsWildCard = false;
            bool prevIsWildCard = false;

            strBuilder.Append(@"'");

            // Open-break mode starts with % so the term can match anywhere, and a leading '*' then
            // adds nothing.
            if (bOpenBreaks) { strBuilder.Append(@"%"); prevIsWildCard = true; }

            while (i < strSource.Length)
            {
                switch (strSource[i])
                {
                    // Consecutive stars collapse to one %, so "A**b" gives 'A%b'.
                    case '*':
                        if (!prevIsWildCard) strBuilder.Append(@"%");
                        prevIsWildCard = true;
                        presentIsWildCard = true;
                        break;

                    case '.':
                        strBuilder.Append(@"_");
                        presentIsWildCard = false;
                        prevIsWildCard = false;
                        break;

                    // Literal % and _ are wrapped in brackets so LIKE matches them as characters
                    // rather than as wildcards, so "50%" gives 50[%].
                    case '%':
                    case '_':
                        strBuilder.Append(@"[");
                        strBuilder.Append(strSource[i]);
                        strBuilder.Append(@"]");
                        presentIsWildCard = false;
                        prevIsWildCard = false;
                        break;

                    // Doubling keeps an apostrophe inside the quoted literal, so "O'Neil" gives
                    // O''Neil.
                    case '\'':
                        strBuilder.Append(@"''");
                        presentIsWildCard = false;
                        prevIsWildCard = false;
                        break;

                    // In open-break mode whitespace becomes % once per run, and otherwise it is
                    // copied as is. prevIsWildCard is cleared afterwards in both modes, so a '*'
                    // right after a space still appends its own %.
                    case ' ':
                    case '\t':
                        if (bOpenBreaks)
                        {
                            if (!presentIsWildCard)
                            {
                                strBuilder.Append(@"%");
                                prevIsWildCard = true;
                            }
                        }
                        else
                            strBuilder.Append(strSource[i]);
                        presentIsWildCard = true;
                        prevIsWildCard = false;
                        break;

                    default:
                        strBuilder.Append(strSource[i]);
                        presentIsWildCard = false;
                        prevIsWildCard = false;
                        break;

                }
                i++;
            }

            // Tracing "red car" with open breaks gives '% r e d, then the space appends %, then c
            // a r. prevIsWildCard is now false, so the closing % is added, giving '%red%car%'.
            if (bOpenBreaks && !prevIsWildCard) strBuilder.Append(@"%");
            strBuilder.Append(@"'");

            return strBuilder.ToString();
        }
        // Converts an incoming search term for a LIKE clause.
        public static string MakeWildcardParam(this string strSource)
        {
            // This applies the same mode choice as MakeWildcardQueryParam.
            if (strSource.Contains("*") || strSource.Contains("."))
                return MakeWildcardParam(strSource, false);
            else
                return MakeWildcardParam(strSource, true);

        }
        /// <summary>
        /// Runs the same character rules as the quoted version but adds no surrounding quotes and
        /// copies apostrophes unchanged through the default case. So "A*b.c" gives A%b_c, and a
        /// null or empty source gives an empty string.
        /// </summary>
        public static string MakeWildcardParam(this string strSource, bool bOpenBreaks)
        {

            // Handle Empty String
            if (string.IsNullOrEmpty(strSource)) return string.Empty;

            StringBuilder strBuilder = new StringBuilder((strSource.Length + 2));

            int i = 0;
            bool presentIsWildCard = false;
            bool prevIsWildCard = false;

            if (bOpenBreaks) { strBuilder.Append(@"%"); prevIsWildCard = true; }
                
            while (i < strSource.Length)
            {
                switch (strSource[i])
                {
                    case '*':
                        if (!prevIsWildCard) strBuilder.Append(@"%");
                        prevIsWildCard = true;
                        presentIsWildCard = true;
                        break;

                    case '.':
                        strBuilder.Append(@"_");
                        presentIsWildCard = false;
                        prevIsWildCard = false;
                        break;

                    case '%':
                    case '_':
                        strBuilder.Append(@"[");
                        strBuilder.Append(strSource[i]);
                        strBuilder.Append(@"]");
                        presentIsWildCard = false;
                        prevIsWildCard = false;
                        break;

                    case ' ':
                    case '\t':
                        if (bOpenBreaks)
                        {
                            if (!presentIsWildCard)
                            {
                                strBuilder.Append(@"%");
                                prevIsWildCard = true;
                            }
                        }
                        else
                            strBuilder.Append(strSource[i]);
                        presentIsWildCard = true;
                        prevIsWildCard = false;
                        break;

                    default:
                        strBuilder.Append(strSource[i]);
                        presentIsWildCard = false;
                        prevIsWildCard = false;
                        break;

                }
                i++;
            }

            if (bOpenBreaks && !prevIsWildCard) strBuilder.Append(@"%");

            return strBuilder.ToString();
        }

        /// <summary>
        /// Wraps the text in single quotes and doubles each apostrophe, so "O'Neil" becomes
        /// 'O''Neil', and null or empty gives the literal ''. LIKE wildcard characters pass through
        /// untouched.
        /// </summary>
        public static string ToEscapedQueryParam(this string strSource)
        {

            // Handle Empty String
            if (string.IsNullOrEmpty(strSource)) return "''";

            StringBuilder strBuilder = new StringBuilder();

            int i = 0;
            strBuilder.Append(@"'");
            while (i < strSource.Length)
            {
                switch (strSource[i])
                {
                    case '\'':
                        strBuilder.Append(@"''");
                        break;

                    default:
                        strBuilder.Append(strSource[i]);
                        break;

                }
                i++;
            }
            strBuilder.Append(@"'");

            return strBuilder.ToString();

        }
        /// <summary>
        /// Doubles apostrophes like ToEscapedQueryParam but adds no quotes, and null or empty gives
        /// an empty string.
        /// </summary>
        public static string ToEscapedString(this string strSource)
        {

            // Handle Empty String
            if (string.IsNullOrEmpty(strSource)) return string.Empty;

            StringBuilder strBuilder = new StringBuilder();

            int i = 0;
            
            while (i < strSource.Length)
            {
                switch (strSource[i])
                {
                    case '\'':
                        strBuilder.Append(@"''");
                        break;

                    default:
                        strBuilder.Append(strSource[i]);
                        break;

                }
                i++;
            }

            return strBuilder.ToString();
        }
    }
}
