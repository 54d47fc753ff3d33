/*
 * Renders an executor's result as delimited text, as CSV with a header line, or as an HTML table.
 * Each format enumerates ExecuteReader once and appends into a StringBuilder, so every call runs
 * the command again. Separators and headers depend on RowIndex from CommandReaderContext: headers
 * are written at row 0, so an empty result yields no header.
 */
using System.Net;
using System.Text;

using WelmeLio.Core.Data.Persistance.Direct.Access;

namespace WelmeLio.Core.Data.Persistance.Direct.Extensions
{
    public static class CommandExecutorExtension
    {
        /// <summary>
        /// A carriage return and line feed is passed as the row separator.
        /// </summary>
        public static string ToString(this CommandExecutor ceSource) =>
            ToString(ceSource, ",", "\r\n", string.Empty, true);
        /// <summary>
        /// Takes the null text before the row separator and swaps the two when forwarding, unlike
        /// the overload below.
        /// </summary>
        public static string ToString(this CommandExecutor ceSource, string strFieldSeparator, string strNullText, string strRowSeparator) =>
            ToString(ceSource, strFieldSeparator, strRowSeparator, strNullText, true);
        /// <summary>
        /// intColumnCount counts the fields actually written, so separators go only between them.
        /// With bIncludeEmpty false, empty values are skipped along with their separator: a row
        /// "a", "", "c" gives "a,c" instead of "a,,c", and nulls vanish too when strNullText is
        /// empty. Null cells and failed conversions come back as strNullText.
        /// </summary>
        public static string ToString(this CommandExecutor ceSource, string strFieldSeparator, string strRowSeparator, string strNullText, bool bIncludeEmpty)
        {
            StringBuilder sbBuilder = new StringBuilder();
            int intColumn = 0;
            string strTest = null;
            bool bIncAdd = true;
            int intColumnCount = 0;

            foreach (CommandReaderContext rcContext in ceSource.ExecuteReader())
            {
                // A separator goes before every row but the first, so none trails at the end.
                if (rcContext.RowIndex > 0)
                    sbBuilder.Append(strRowSeparator);

                intColumn = 0;
                intColumnCount = 0;
                while (intColumn < rcContext.ColumnCount)
                {
                    strTest = rcContext.GetValueString(intColumn, strNullText);
                    bIncAdd = strTest.Length > 0 || bIncludeEmpty;

                    if (bIncAdd)
                    {
                        if (intColumnCount > 0)
                            sbBuilder.Append(strFieldSeparator);

                        sbBuilder.Append(strTest);
                        intColumnCount++;
                    }

                    intColumn++;
                }
            }

            return sbBuilder.ToString();
        }

        public static string ToCSVString(this CommandExecutor ceSource) =>
            ToCSVString(ceSource, ",", "\"", string.Empty);
        /// <summary>
        /// Every header and value is wrapped, including null text, so with the defaults a null
        /// becomes "". AppendLine comes before each data row, which ends the header line and leaves
        /// no trailing newline.
        /// </summary>
        public static string ToCSVString(this CommandExecutor ceSource, string strSeparator, string strWrapper, string strNullText)
        {
            StringBuilder sbCSV = new StringBuilder();
            int intIndex;
            foreach (CommandReaderContext rcContext in ceSource.ExecuteReader())
            {
                if (rcContext.RowIndex == 0)
                    for (intIndex = 0; intIndex < rcContext.ColumnCount; intIndex++)
                    {
                        if (intIndex > 0)
                            sbCSV.Append(strSeparator);
                        sbCSV.Append(strWrapper);
                        sbCSV.Append(rcContext.GetName(intIndex));
                        sbCSV.Append(strWrapper);
                    }
                sbCSV.AppendLine();
                for (intIndex = 0; intIndex < rcContext.ColumnCount; intIndex++)
                {
                    if (intIndex > 0)
                        sbCSV.Append(strSeparator);
                    sbCSV.Append(strWrapper);
                    sbCSV.Append(EscapeCSV(rcContext.GetValueString(intIndex, strNullText), strWrapper));
                    sbCSV.Append(strWrapper);
                }
            }
            return sbCSV.ToString();
        }

        /// <summary>
        /// Doubles each wrapper inside the value, so say "hi" becomes say ""hi"". Empty values, or
        /// an empty wrapper, return the value unchanged.
        /// </summary>
        private static string EscapeCSV(string strValue, string strWrapper) =>
            string.IsNullOrEmpty(strValue) || string.IsNullOrEmpty(strWrapper)
                ? strValue
                : strValue.Replace(strWrapper, strWrapper + strWrapper);

        /// <summary>
        /// Column names and values are HTML-encoded, but strNullText is inserted as is.
        /// GetValueString with a null default returns null for null cells and failed conversions,
        /// which tells them apart from empty strings. The table tags are written even when there
        /// are no rows.
        /// </summary>
        public static string ToHTMLString(this CommandExecutor ceSource, string strNullText)
        {
            StringBuilder sbHTML = new StringBuilder();
            int intIndex;

            sbHTML.AppendLine("<table>");
            foreach (CommandReaderContext rcContext in ceSource.ExecuteReader())
            {
                if (rcContext.RowIndex == 0)
                {
                    sbHTML.Append("<tr>");
                    for (intIndex = 0; intIndex < rcContext.ColumnCount; intIndex++)
                    {
                        sbHTML.Append("<th>");
                        sbHTML.Append(WebUtility.HtmlEncode(rcContext.GetName(intIndex)));
                        sbHTML.Append("</th>");
                    }
                    sbHTML.AppendLine("</tr>");
                }
                sbHTML.Append("<tr>");
                for (intIndex = 0; intIndex < rcContext.ColumnCount; intIndex++)
                {
                    sbHTML.Append("<td>");
                    string strValue = rcContext.GetValueString(intIndex, null);
                    sbHTML.Append(strValue == null ? strNullText : WebUtility.HtmlEncode(strValue));
                    sbHTML.Append("</td>");
                }
                sbHTML.AppendLine("</tr>");
            }
            sbHTML.AppendLine("</table>");

            return sbHTML.ToString();
        }
    }
}
