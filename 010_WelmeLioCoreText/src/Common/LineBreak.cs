using System;
using System.Text.RegularExpressions;
using WelmeLio.Core.Text.Common;

namespace WelmeLio.Core.Text.Common
{
    /// <summary>
    /// Methods for canonicalizing whitespace in strings
    /// </summary>
    public static class LineBreak
    {
        #region Constants

        /// <summary>
        /// Formats of line breaks
        /// </summary>
        public enum Format
        {
            /// <summary>
            /// CR LF format
            /// </summary>
            CRNL,
            /// <summary>
            /// LF format
            /// </summary>
            NL,
            /// <summary>
            /// CR format
            /// </summary>
            CR
        }

        #endregion

        #region Private Fields

        private static Regex _reLineSplit;

        #endregion

        #region Line Breaks

        /// <summary>
        /// Returns the format of the current environment
        /// </summary>
        public static Format EnvironmentFormat
        {
            get
            {
                return StringToFormat(Environment.NewLine);
            }
        }

        /// <summary>
        /// Converts a part of a whitespace to it's format
        /// </summary>
        /// <param name="strFormat">The string part</param>
        /// <returns>The associated Format</returns>
        public static Format StringToFormat(string strFormat)
        {
            // Only an exact single "\n" or "\r" maps to those formats; any other string, including
            // "\r\n" or empty, maps to CRNL.
            switch (strFormat)
            {
                case "\n":
                    return Format.NL;
                case "\r":
                    return Format.CR;
                default:
                    return Format.CRNL;
            }
        }

        /// <summary>
        /// Converts a Format to the actual String bit
        /// </summary>
        /// <param name="format">Format to converty</param>
        /// <returns>Effective string</returns>
        public static string FormatToString(Format format)
        {
            switch (format)
            {
                case Format.NL:
                    return "\n";
                case Format.CR:
                    return "\r";
                default:
                    return "\r\n";
            }
        }

        /// <summary>
        /// Counts the number of line breaks in the string
        /// </summary>
        /// <param name="strSource">String to coutn</param>
        /// <returns>Number of lines</returns>
        public static int CountBreaks(this string strSource)
        {
            // Each match is one line break, so "\r\n" counts once, while "\n\r" counts twice.
            Match mBreak = Expression.Match(strSource);
            int intReturn = 0;

            while (mBreak.Success)
            {
                intReturn++;
                mBreak = mBreak.NextMatch();
            }

            return intReturn;
        }

        /// <summary>
        /// Replaces the line breaks in the string using Environment.NewLine
        /// </summary>
        /// <param name="strIn">The string to modify</param>
        /// <returns>A copy of the string with the line breaks modified</returns>
        public static string RepairFormat(this string strIn)
        {
            return Expression.Replace(strIn, Environment.NewLine);
        }

        /// <summary>
        /// Returns a repaired version of the input string using the given Format
        /// </summary>
        /// <param name="strIn">The string to convert</param>
        /// <param name="format">The format to convert to</param>
        /// <returns>Converted string</returns>
        public static string RepairFormat(this string strIn, Format format)
        {
            return Expression.Replace(strIn, FormatToString(format));
        }

        /// <summary>
        /// Returns a repaired version of the input string using the given string
        /// </summary>
        /// <param name="strIn">The input string</param>
        /// <param name="strFormat">The string to convert to, i.e. "\r\n"</param>
        /// <returns>A copy of the source string with the line breaks fixed</returns>
        public static string RepairFormat(this string strIn, string strFormat)
        {
            return Expression.Replace(strIn, strFormat);
        }

        /// <summary>
        /// Returns the format that the source has
        /// </summary>
        /// <param name="strIn">The source to check</param>
        /// <returns>The format, if a match occurs, or CRNL by default</returns>
        public static Format GetFormat(this string strIn)
        {
            Match mBreak = Expression.Match(strIn);
            if (mBreak.Success)
            {
                return StringToFormat(mBreak.Value);
            }

            // A string with no line break reports CRNL.
            return Format.CRNL;
        }

        #endregion

        #region Line Break Expressions

        /// <summary>
        /// Returns an Expression designed to match any possible line break
        /// </summary>
        public static Regex Expression
        {
            get
            {
                // Lazily built and cached; two threads can race here and each build one, with the
                // last assignment kept.
                if (_reLineSplit == null) 
                    _reLineSplit = new Regex(ExpressionString, RegexOptions.ExplicitCapture | RegexOptions.Compiled);
                
                return _reLineSplit;
            }
        }

        /// <summary>
        /// Returns the regular expression string used to find line breaks from any platform
        /// </summary>
        public static string ExpressionString
        {
            get
            {
                // CRLF is tried first so it is matched as one break; a lone CR is matched only
                // when no LF follows, and a lone LF only when no CR precedes it.
                return @"\r\n|(\r(?!\n))|((?<!\r)\n)|(^)\n|\r($)";
            }
        }

        #endregion
    }
}
