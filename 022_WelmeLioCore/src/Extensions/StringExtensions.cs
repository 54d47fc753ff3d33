using System.Text.RegularExpressions;

namespace WelmeLio.Core.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Trims, cuts repeated spaces to one, removes line-breaks.
        /// Inputs like "Item   67.89" become "Item 67.89".
        /// </summary>
        public static string Clean(this string strOriginal)
        {

            // Null also returns empty, never null.
            if (string.IsNullOrEmpty(strOriginal)) return string.Empty;
            var regex = new Regex(@"\s+", RegexOptions.Compiled | RegexOptions.IgnoreCase);
            // Whitespace runs are already single spaces, so trimming spaces clears both ends;
            // "\t\n" becomes "".
            return regex.Replace(strOriginal, " ").Trim(' ');
        }
    }
}
