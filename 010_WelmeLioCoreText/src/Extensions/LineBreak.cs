using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace WelmeLio.Core.Text.Extensions
{
    public static class LineBreak
    {
        /// <summary>
        /// Returns various types of line break characters
        /// within a given string.
        /// </summary>
        /// <remarks>
        /// We need this as the HTML input has a habit of containing
        /// multiple formats of Carriage Return and Line feeds in the same 
        /// string. This confounds the formatting stage.
        /// </remarks>
        /// <param name="strIn"></param>
        /// <returns></returns>
        private static Regex _reLineSplit;
        public enum Format
        {
            /// <summary>
            /// Carriage Return and Line feed.
            /// </summary>
            CRNL,

            /// <summary>
            /// Line feed.
            /// </summary>
            NL,

            /// <summary>
            /// Carriage Return.
            /// </summary>
            CR
        }
        public static Format EnvironmentFormat
            => StringToFormat(Environment.NewLine);

        /// <summary>
        /// Any string other than a lone "\n" or "\r", including null, maps to CRNL.
        /// </summary>
        public static Format StringToFormat(string strFormat)
        {
            return strFormat switch
            {
                "\n" => Format.NL,
                "\r" => Format.CR,
                _ => Format.CRNL,
            };
        }

        public static string FormatToString(Format format)
        {
            return format switch
            {
                Format.NL => "\n",
                Format.CR => "\r",
                _ => "\r\n",
            };
        }

        /// <summary>
        /// Gets a version of the format line break which can be use in
        /// a regular expression test by adding escape characters.
        /// </summary>
        /// <remarks>As regular expressions use '\' as an escape character
        /// we need to prefix it with itself.</remarks>
        /// <param name="format"></param>
        /// <param name="escapeChar">escape character to use in test.</param>
        /// <returns></returns>
        public static string FormatToString(Format format, char escapeChar)
        {
            var sbRet = new StringBuilder();

            switch (format)
            {
                case Format.NL:
                    sbRet.Append(escapeChar);
                    sbRet.Append('\n');
                    break;

                case Format.CR:
                    sbRet.Append(escapeChar);
                    sbRet.Append('\r');
                    break;

                default:
                    sbRet.Append(escapeChar);
                    sbRet.Append('\r');
                    sbRet.Append(escapeChar);
                    sbRet.Append('\n');
                    break;
            }

            return sbRet.ToString();
        }

        /// <summary>
        /// A CRLF pair counts as one break, while a lone CR or a lone LF each count as one.
        /// </summary>
        public static int CountBreaks(this string strSource)
        {
            var rmLine = Expression.Match(strSource);
            int nRet = 0;

            for (; rmLine.Success; rmLine = rmLine.NextMatch())
            {
                nRet++;
            }

            return nRet;
        }

        public static string RepairFormat(this string strIn)
        {
            return Expression.Replace(strIn, Environment.NewLine);
        }

        public static string RepairFormat(this string strIn, Format format)
        {
            return Expression.Replace(strIn, FormatToString(format));
        }

        public static string RepairFormat(this string strIn, string strFormat)
        {
            return Expression.Replace(strIn, strFormat);
        }

        /// <summary>
        /// Reports the style of the first break only. Text with no breaks reports CRNL.
        /// </summary>
        public static Format GetFormat(this string strIn)
        {
            var rmLine = Expression.Match(strIn);
            return rmLine.Success ? StringToFormat(rmLine.Value) : Format.CRNL;
        }

        public static IEnumerable<string> Lines(this string strSource)
        {
            // Blank and whitespace-only lines are dropped, so line numbers in the result need not
            // match those in the source.
            if (string.IsNullOrWhiteSpace(strSource))
            {
                yield break;
            }

            var astrRet = Expression.Split(strSource);

            for (int intLine = 0; intLine < astrRet.Length; intLine++)
            {
                if (!string.IsNullOrWhiteSpace(astrRet[intLine]))
                {
                    yield return astrRet[intLine];
                }
            }
        }

        public static Regex Expression
        {
            get
            {
                // Built lazily and cached in a static field; a race on first use builds it only
                // twice, which is harmless.
                _reLineSplit ??= new Regex(ExpressionString, RegexOptions.ExplicitCapture | RegexOptions.Compiled);

                return _reLineSplit;
            }
        }
        public static string ExpressionString
            => @"\r\n|(\r(?!\n))|((?<!\r)\n)|(^)\n|\r($)";
    }
}
