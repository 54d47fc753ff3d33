/*
 * Pulls numeric or letter fragments out of free text using regular expressions. The integer
 * helpers return the caller's default when nothing is found. The helpers share no state, and each
 * one builds its own Regex on every call.
 */
using System;

using System.Text.RegularExpressions;

namespace WelmeLio.Core.WEB.Parser
{
    public class StringExtractor
    {
        public static string FirstInt(string strSource, string strDefault)
        {
            // The pattern is an optional sign followed by digits, so "x-42y7" yields "-42".
            Regex rxFirstInt = new Regex(@"(\+|\-)?\d+", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.Singleline);

            Match mtchFirstInt = rxFirstInt.Match(strSource);
            if (mtchFirstInt.Success)
            {
                return mtchFirstInt.Value;
            }

            return strDefault;
        }

        public static string CleanInt(string strSource, string strDefault)
        {
            // Removes everything except digits, signs and dots, so "$1,234.5" becomes "1234.5".
            Regex rxCleanInt = new Regex(@"[^\+\-\.0-9]", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.Singleline);

            string strTemp = rxCleanInt.Replace(strSource, string.Empty);

            if (strTemp.Length > 0)
            {
                return strTemp;
            }

            return strDefault;
        }

        public static string TrimNonLetters(string strSource)
        {
            // IgnoreCase makes a-z cover capitals too, so "12 Abc-9" becomes "Abc", and a string
            // with no letters becomes empty.
            Regex rxTrimIntro = new Regex(@"(^[^a-z]+)|([^a-z]+$)", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.Singleline);

            return rxTrimIntro.Replace(strSource, String.Empty);
        }
    }
}
