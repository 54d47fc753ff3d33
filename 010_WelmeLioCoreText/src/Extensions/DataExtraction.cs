/*
 * Pulls numbers and words out of free text as string extension methods. FirstInt and CleanInt
 * return strings with a fallback supplied by the caller. ExtractInts yields parsed integers
 * lazily, and ExtractWords passes text through TextSplitterSpace and drops its null entries.
 * ExtractWord grows a word outward from a given index, and no method keeps state between calls.
 */
using WelmeLio.Core.Text.Parsing.Splitter.Parsed;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace WelmeLio.Core.Text.Extensions
{
    public static class DataExtraction
    {
        /// <summary>
        /// Returns the first whole number found in a string, or the default if there is none.
        /// </summary>
        /// <param name="strSource"></param>
        /// <returns></returns>
        public static string FirstInt(this string strSource, string strDefault)
        {
            // Matches an optional sign followed by one or more digits, and the first match wins,
            // so "abc-12x34" returns "-12" and "x+7" returns "+7". A lone sign with no digit after
            // it does not match.
            var rgx = new Regex(@"(\+|\-)?\d+", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
            var rm = rgx.Match(strSource);

            if (rm.Success)
            {
                return rm.Value;
            }

            return strDefault;
        }

        /// <summary>
        /// Tidies up a number string to be a proper number so we can use it to index elements in data lists.
        /// </summary>
        /// <param name="strSource"></param>
        /// <param name="strDefault"></param>
        /// <returns></returns>
        public static string CleanInt(this string strSource, string strDefault)
        {
            // Everything except signs, dots and digits is deleted rather than parsed, so "$1,234"
            // becomes "1234" and "no. 5" becomes ".5". The fallback is used only when nothing at
            // all survives.
            var reCleanInt = new Regex(@"[^\+\-\.0-9]", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
            var strRet = reCleanInt.Replace(strSource, string.Empty);

            if (strRet.Length > 0)
            {
                return strRet;
            }

            return strDefault;
        }

        /// <summary>
        /// Yields each maximal run of digits as an int and ignores any sign, so "a-12b3" yields 12
        /// then 3. A run too large for int fails TryParse and is skipped instead of throwing.
        /// </summary>
        public static IEnumerable<int> ExtractInts(this string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                yield break;
            }

            var sbNumber = new StringBuilder();

            for (int pos = 0; pos < value.Length; pos++)
            {
                if (char.IsDigit(value[pos]))
                {
                    sbNumber.Append(value[pos]);
                }
                else if (sbNumber.Length > 0)
                {
                    if (int.TryParse(sbNumber.ToString(), out int nValue))
                    {
                        yield return nValue;
                    }

                    // Clearing the buffer after every run, whether it parsed or not, keeps the
                    // next run from being joined to the previous one.
                    sbNumber.Length = 0;
                }
            }

            // The loop only emits a number when it reaches a non-digit, so a run that ends the
            // string is flushed here.
            if (sbNumber.Length > 0 && int.TryParse(sbNumber.ToString(), out int nValueLast))
            {
                yield return nValueLast;
            }
        }

        public static IEnumerable<string> ExtractWords(this string sourceData)
        {
            var splitter = new TextSplitterSpace();

            foreach (var split in splitter.Split(sourceData))
            {
                // Null entries from the splitter are dropped, so callers see only the string
                // sections.
                if (split is not null)
                {
                    yield return split;
                }
            }
        }

        public static string ExtractWord(this string strInput, int nStartPos, char[] acExtras)
        {
            // Uses the same extra characters on both sides of the word.
            return ExtractWord(strInput, nStartPos, acExtras, acExtras);
        }

        /// <summary>
        /// Scans left and right from nStartPos while characters are letters, digits or listed
        /// extras. For "ab cd-ef" at index 4 with extras ['-'], the left scan stops at the space at
        /// index 2 and the right scan runs to the end, returning "cd-ef".
        /// </summary>
        public static string ExtractWord(this string strInput, int nStartPos, char[] acPreExtras, char[] acPostExtras)
        {
            if (string.IsNullOrEmpty(strInput) || nStartPos < 0)
            {
                return string.Empty;
            }

            char charTest;
            int nWordStart = nStartPos;
            // An index past the end is clamped, so the right scan starts at Length and the left
            // scan at the last character, and the word that ends the string is returned.
            int nWordEnd = System.Math.Min(strInput.Length, nStartPos);

            nWordStart = System.Math.Min(strInput.Length - 1, nWordStart);

            for (; nWordStart >= 0; nWordStart--)
            {
                charTest = strInput[nWordStart];

                if (!char.IsLetterOrDigit(charTest) && System.Array.IndexOf(acPreExtras, charTest) == -1)
                {
                    // The stopping character is not part of the word, so the start moves forward
                    // one step onto the first kept character.
                    nWordStart++;
                    break;
                }
            }

            // If the left scan never broke, nWordStart ends at -1 because the word begins at index
            // 0.
            nWordStart = System.Math.Max(0, nWordStart);

            for (; nWordEnd < strInput.Length; nWordEnd++)
            {
                charTest = strInput[nWordEnd];

                if (!char.IsLetterOrDigit(charTest) && System.Array.IndexOf(acPostExtras, charTest) is -1)
                {
                    break;
                }
            }

            // When the character at nStartPos is itself a break, the start lands one past the end.
            // This clamp then gives a zero length, so an empty string comes back.
            nWordEnd = System.Math.Max(nWordStart, nWordEnd);

            return strInput.Substring(nWordStart, nWordEnd - nWordStart);
        }
    }
}
