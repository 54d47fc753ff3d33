/*
 * Turns the rows of a CommandExecutor query into text in three shapes: delimited plain text, CSV
 * with a header row, and an HTML table. Each method walks ceSource.ExecuteReader() once. It uses
 * the context's RowIndex to tell the first row from later ones and ColumnCount to walk the columns
 * by position, held in intNullLength. Output follows the rows, so a query with no rows gives an
 * empty string from the plain and CSV forms, with no header.
 */
using System.Net;
using System.Text;
using WelmeLio.Core.Data.Direct.Access;

namespace WelmeLio.Core.Data.Direct.Extensions;

public static class CommandExecutorExtension
{
    #region Public Methods

    /// <summary>
    /// The second argument is the row separator, so rows are split by a carriage return and line
    /// feed.
    /// </summary>
    public static string ToString(this CommandExecutor ceSource)
    {
        return ToString(ceSource, ",", "\r\n", string.Empty, true);
    }

    /// <summary>
    /// Convenience overload whose parameters come in field, null text, row order. It reorders them
    /// for the full overload and keeps empty values.
    /// </summary>
    public static string ToString(this CommandExecutor ceSource, string strFieldSeparator, string strNullText, string strRowSeparator)
    {
        return ToString(ceSource, strFieldSeparator, strRowSeparator, strNullText, true);
    }

    /// <summary>
    /// Builds one line per row. The row separator goes before every row after the first, and the
    /// field separator goes only between values actually written. A value counts as empty when
    /// GetValueString returns zero-length text, which includes nulls when strNullText is empty.
    /// Example with bIncludeEmpty false, separator "," and row values "a", null, "c": the null
    /// becomes "", is skipped, and the row reads a,c rather than a,,c.
    /// </summary>
    public static string ToString(this CommandExecutor ceSource, string strFieldSeparator, string strRowSeparator, string strNullText, bool bIncludeEmpty)
    {
        StringBuilder sbResults = new();
        int intNullLength;
        string strValue = null;
        bool bAppend = true;
        int intAppendCount = 0;

        foreach (CommandReaderContext ourReader in ceSource.ExecuteReader())
        {
            if (ourReader.RowIndex > 0)
            {
                sbResults.Append(strRowSeparator);
            }

            intNullLength = 0;
            // Reset for each row so the first value written in a row gets no leading separator.
            intAppendCount = 0;
            while (intNullLength < ourReader.ColumnCount)
            {
                strValue = ourReader.GetValueString(intNullLength, strNullText);
                bAppend = true;
                // Only zero-length text is dropped; whitespace is kept.
                if (strValue.Length == 0)
                {
                    bAppend = bIncludeEmpty;
                }

                if (bAppend)
                {
                    if (intAppendCount > 0)
                    {
                        sbResults.Append(strFieldSeparator);
                    }

                    sbResults.Append(strValue);
                    intAppendCount++;
                }

                intNullLength++;
            }
        }

        return sbResults.ToString();
    }

    /// <summary>
    /// Comma separated and double-quote wrapped, with nulls written as an empty quoted field.
    /// </summary>
    public static string ToCSVString(this CommandExecutor ceSource)
    {
        return ToCSVString(ceSource, ",", "\"", string.Empty);
    }

    /// <summary>
    /// Values are wrapped with the wrapper doubled inside them; headers are wrapped but not
    /// escaped, so a header containing the wrapper or separator breaks the field layout.
    /// </summary>
    public static string ToCSVString(this CommandExecutor ceSource, string strSeparator, string strWrapper, string strNullText)
    {
        StringBuilder sbResults = new();
        int intNullLength;

        foreach (CommandReaderContext ourReader in ceSource.ExecuteReader())
        {
            // The header comes from the first row's column names, so it is written only when at
            // least one row exists.
            if (ourReader.RowIndex == 0)
            {
                intNullLength = 0;
                while (intNullLength < ourReader.ColumnCount)
                {
                    if (intNullLength > 0)
                    {
                        sbResults.Append(strSeparator);
                    }

                    sbResults.Append(strWrapper);
                    sbResults.Append(ourReader.GetName(intNullLength));
                    sbResults.Append(strWrapper);

                    intNullLength++;
                }
            }

            // Starts each data row on a new line. This also separates the header from the first
            // data row, and nothing trails the last row.
            sbResults.AppendLine();
            intNullLength = 0;
            while (intNullLength < ourReader.ColumnCount)
            {
                if (intNullLength > 0)
                {
                    sbResults.Append(strSeparator);
                }

                sbResults.Append(strWrapper);
                string strCsvValue = ourReader.GetValueString(intNullLength, strNullText);
                // string.Replace throws on an empty old value, so doubling is skipped when no
                // wrapper is given. Example with wrapper ": the value 12"x is written as "12""x".
                // The null-conditional keeps a null value from throwing.
                sbResults.Append(string.IsNullOrEmpty(strWrapper) ? strCsvValue : strCsvValue?.Replace(strWrapper, strWrapper + strWrapper));
                sbResults.Append(strWrapper);

                intNullLength++;
            }
        }

        return sbResults.ToString();
    }

    /// <summary>
    /// Names and values are written with HTML encoding, the null text as given. An empty result
    /// still yields an empty table element.
    /// </summary>
    public static string ToHTMLString(this CommandExecutor ceSource, string strNullText)
    {
        StringBuilder sbResults = new();
        int intNullLength;

        // The table element is opened before the row loop and closed after it, so it appears even
        // with no rows.
        sbResults.AppendLine("<table>");
        foreach (CommandReaderContext ourReader in ceSource.ExecuteReader())
        {
            // Header cells are taken from the first row's column names.
            if (ourReader.RowIndex == 0)
            {
                intNullLength = 0;
                sbResults.Append("<tr>");
                while (intNullLength < ourReader.ColumnCount)
                {
                    sbResults.Append("<th>");

                    // Column names are encoded so markup characters in a name appear literally.
                    sbResults.Append(WebUtility.HtmlEncode(ourReader.GetName(intNullLength)));

                    sbResults.Append("</th>");
                    intNullLength++;
                }
                sbResults.AppendLine("</tr>");
            }

            intNullLength = 0;
            sbResults.Append("<tr>");
            while (intNullLength < ourReader.ColumnCount)
            {
                sbResults.Append("<td>");

                // Null is asked for so the caller's null text goes out as given, unencoded.
                string strValue = ourReader.GetValueString(intNullLength, null);
                sbResults.Append(strValue == null ? strNullText : WebUtility.HtmlEncode(strValue));

                sbResults.Append("</td>");
                intNullLength++;
            }
            sbResults.AppendLine("</tr>");
        }
        sbResults.AppendLine("</table>");

        return sbResults.ToString();
    }
    #endregion Public Methods
}
