/*
 * String helpers for enum parsing, equality and defaults that treat null and empty alike,
 * replacement with a chosen comparison mode, and joining. ParseEnum strips non-word characters
 * before a case-insensitive parse and falls back to the caller's default. The Join and
 * MultiLineConcat overloads push each item through their public Append helpers into one
 * StringBuilder. Those helpers skip blank input, trim what they add, and place the separator only
 * between appended pieces. Callers can also use the Append helpers directly on a builder of their
 * own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;

namespace WelmeLio.Core.Text.Extensions
{
    public static class StringExtensions
    {
        // StringExtensions.ParseEnum "DirectXF"--or--".DirectX F" to DirectXEnum.DirectXF
        public static TEnum ParseEnum<TEnum>(this string strValue, TEnum tDefault) where TEnum : struct
        {
            TEnum tEnum = tDefault;
            if (!string.IsNullOrEmpty(strValue))
            {
                // remove any dots or other non-alphanumeric chars
                strValue = Regex.Replace(strValue, @"\W", string.Empty, RegexOptions.IgnoreCase);
                // parse "Enumname" only without dots
                if (!Enum.TryParse(strValue, true, out tEnum))
                {
                    // TryParse sets its out value to default(TEnum) on failure, so the caller's
                    // default has to be restored here.
                    tEnum = tDefault;
                }
            }
            // Null or empty input never reaches the parse and gets the default unchanged.
            return tEnum;
        }

        #region [ NullEquals ]

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool NullEquals(this string valueOne, string valueTwo)
        {
            // Null and empty count as equal, so NullEquals(null, "") is true; otherwise the
            // comparison is ordinal and null differs from any non-empty text.
            if (string.IsNullOrEmpty(valueOne) && string.IsNullOrEmpty(valueTwo))
            {
                return true;
            }
            return string.Equals(valueOne, valueTwo);
        }

        public static bool NullEquals(this string valueOne, string valueTwo, StringComparison currentCulture)
        {
            // Same null-equals-empty rule, but with the caller's comparison mode, so
            // OrdinalIgnoreCase makes "A" equal "a".
            if (string.IsNullOrEmpty(valueOne) && string.IsNullOrEmpty(valueTwo))
            {
                return true;
            }
            return string.Equals(valueOne, valueTwo, currentCulture);
        }

        #endregion [ NullEquals ]

        #region [ ValueOrEmpty/ValueOrDefault ]

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string ValueOrEmpty(this string strInput)
            => strInput.ValueOrDefault(string.Empty);

        /// <summary>
        /// Whitespace is not treated as empty, so " " is returned as it is.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string ValueOrDefault(this string strInput, string strDefault)
            => string.IsNullOrEmpty(strInput) ? strDefault : strInput;

        #endregion [ ValueOrEmpty/ValueOrDefault ]

        /// <summary>
        /// True only for a one-character string whose character is punctuation: "." gives true,
        /// ".." gives false.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsPunctuation(this string strInput)
            => (string.IsNullOrEmpty(strInput)) ? false : (strInput.Length == 1) && char.IsPunctuation(strInput[0]);

        #region [ Replace ]

        /// <summary>
        /// Returns a new string in which all occurrences of a specified string and new string
        /// using the string comparison applied in the current <see cref="source"/> is replaced by a specified string.
        /// </summary>
        /// <param name="source">The query string.</param>
        /// <param name="oldValue">The string to replace.</param>
        /// <param name="newValue">The replacement string.</param>
        /// <param name="stringComparison">Used to specify rules for how string comparisons should be made.</param>
        /// <returns>A string equivalent to the current string except that all instances of <see cref="oldValue"/> with <see cref="newValue"/>.</returns>
        public static string Replace(this string source, string oldValue, string newValue, StringComparison stringComparison)
        {
            if (string.IsNullOrEmpty(source)) { return source; }
            // With an empty oldValue every search would match without moving forward, so the
            // source is returned unchanged instead.
            if (string.IsNullOrEmpty(oldValue)) { return source; }
            // get next index
            int indexNext = source.IndexOf(oldValue, stringComparison);
            if (indexNext == -1) { return source; }
            // perform mutation w/ string buffer (more efficient w/ large mutations)
            var sb = new StringBuilder();
            int indexStart = 0;
            // Each pass copies the text between the end of the previous match and this match, then
            // adds the replacement. For example, "aXbxc" with "x"→"-" under OrdinalIgnoreCase
            // copies "a" and "-", then "b" and "-", and leaves "c" for the tail.
            while (indexNext != -1)
            {
                sb.Append(source, indexStart, indexNext - indexStart);
                // A null or empty newValue simply deletes every match.
                if (!string.IsNullOrEmpty(newValue)) { sb.Append(newValue); }
                indexStart = indexNext + oldValue.Length;
                // The search resumes after the whole match, so matches never overlap: in "aaa",
                // "aa" is replaced once.
                indexNext += oldValue.Length;
                indexNext = source.IndexOf(oldValue, indexNext, stringComparison);
            }
            // Appends whatever follows the last match.
            if (indexStart < source.Length) { sb.Append(source, indexStart, source.Length - indexStart); }
            return sb.ToString();
        }

        #endregion [ Replace ]

        public static string Join(string strSeparator, params string[] listItems)
            => Join(strSeparator, listItems.AsEnumerable());

        public static string Join(string strSeparator, IEnumerable<string> enumItems)
        {
            var strRet = new StringBuilder();
            foreach (string strItem in enumItems)
            {
                // Null, empty or whitespace items are skipped without a separator, so Join(",",
                // "a", " ", " b ") gives "a,b".
                AppendJoinItem(strRet, strItem, strSeparator);
            }
            return strRet.ToString();
        }

        public static void AppendJoinItem(StringBuilder sbRet, string strItem, string strSeparator)
        {
            if (!string.IsNullOrWhiteSpace(strItem))
            {
                // The separator depends on the builder already holding text. A caller's builder
                // that is not empty therefore gets a separator before the first item too.
                if (sbRet.Length > 0)
                {
                    sbRet.Append(strSeparator);
                }
                sbRet.Append(strItem.Trim());
            }
        }

        #region [ Multi-lines ]

        public static string MultiLineConcat(string strSeparator, params string[] listItems)
            => MultiLineConcat(strSeparator, listItems.AsEnumerable());

        public static string MultiLineConcat(string strSeparator, IEnumerable<string> enumItems)
        {
            var strRet = new StringBuilder();
            foreach (string strItem in enumItems)
            {
                AppendMultiLineItem(strRet, strItem, strSeparator);
            }
            return strRet.ToString();
        }

        public static void AppendMultiLineItem(StringBuilder sbRet, string strItem, string strSeparator)
        {
            if (!string.IsNullOrWhiteSpace(strItem))
            {
                char[] chLines = new char[] { '\r', '\n' };
                // Splitting on both CR and LF and dropping empty entries handles "\r\n", "\n" and
                // blank lines alike, so "a\r\n\r\nb" yields "a" and "b".
                string[] listLines = strItem.Split(chLines, StringSplitOptions.RemoveEmptyEntries);

                foreach (string strLine in listLines)
                {
                    // The separator goes between lines, not items, so MultiLineConcat("; ",
                    // "x\ny", "z") gives "x; y; z".
                    if (sbRet.Length > 0)
                    {
                        sbRet.Append(strSeparator);
                    }
                    sbRet.Append(strLine.Trim());
                }
            }
        }

        #endregion [ Multi-lines ]
    }
}
