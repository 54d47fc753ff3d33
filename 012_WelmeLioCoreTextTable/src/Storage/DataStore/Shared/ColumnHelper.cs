using System;
using System.Text.RegularExpressions;

namespace WelmeLio.Core.TextTable.Storage.DataStore.Shared
{
    /// <summary>
    /// Column and table names are limited to 256 characters, less any room the caller reserves.
    /// </summary>
    public static class ColumnHelper
    {
        private const int                c_intMaxNameLength = 256;
        private static readonly Regex    s_reClean          = new Regex(@"\s");

        /// <summary>
        /// Cleans a column or table name for invalid characters
        /// </summary>
        /// <param name="strSource">Proposed name</param>
        /// <returns>Cleaned name</returns>
        public static string CleanName(string strSource, int intExtraSpace)
        {
            // Clean
            strSource = s_reClean.Replace(strSource, " ").Trim();

            // Every whitespace character becomes a space before trimming, so tabs and newlines
            // never reach the name. Null input throws here.
            if (strSource.Length <= c_intMaxNameLength - intExtraSpace)
            {
                return strSource;
            }

            return strSource.Substring(0, c_intMaxNameLength - intExtraSpace);
        }
    }
}
