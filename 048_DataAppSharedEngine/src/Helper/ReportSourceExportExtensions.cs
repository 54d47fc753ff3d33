/*
 * Renders an IReportSource as HTML or Markdown table text, walking the columns and then the rows
 * by index. HTML encodes each name and cell. Markdown escapes pipes and turns line breaks into
 * <br>, so each row stays on one line.
 */
using System.Net;
using System.Text;
using DataApp.Shared.Engine.ExchangeEdit.Configuration;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;

namespace DataApp.Shared.Engine.Helper
{
    /// <summary>
    /// Writes a table or view as an HTML or a Markdown table.
    /// </summary>
    public static class ReportSourceExportExtensions
    {
        public static string CompileHTMLData(this IReportSource source, ConfigurationHTML configuration)
        {
            StringBuilder sbResult = new StringBuilder();
            sbResult.AppendLine("<table>");
            // Header row only when HasHeader; otherwise the table starts with data.
            if (configuration.HasHeader)
            {
                sbResult.Append("<tr>");
                foreach (var column in source.Columns)
                    sbResult.Append("<th>").Append(WebUtility.HtmlEncode(column.Name)).Append("</th>");
                sbResult.AppendLine("</tr>");
            }

            for (int row = 0; row < source.Rows.Count; row++)
            {
                sbResult.Append("<tr>");
                for (int column = 0; column < source.Columns.Count; column++)
                    sbResult.Append("<td>").Append(WebUtility.HtmlEncode(source[row, column] ?? string.Empty)).Append("</td>");
                sbResult.AppendLine("</tr>");
            }

            sbResult.Append("</table>");
            return sbResult.ToString();
        }

        public static string CompileMarkdownData(this IReportSource source, ConfigurationMarkdown configuration)
        {
            StringBuilder sbResult = new StringBuilder();
            // The header line is always written, because a Markdown table needs it; without
            // HasHeader its cells are blank.
            sbResult.Append('|');
            foreach (var column in source.Columns)
                sbResult.Append(' ').Append(configuration.HasHeader ? EscapeMarkdown(column.Name) : string.Empty).Append(" |");
            sbResult.AppendLine();

            sbResult.Append('|');
            // One " --- |" per column, so the separator row matches the header's width.
            for (int column = 0; column < source.Columns.Count; column++)
                sbResult.Append(" --- |");
            sbResult.AppendLine();

            for (int row = 0; row < source.Rows.Count; row++)
            {
                sbResult.Append('|');
                for (int column = 0; column < source.Columns.Count; column++)
                    sbResult.Append(' ').Append(EscapeMarkdown(source[row, column])).Append(" |");
                sbResult.AppendLine();
            }

            return sbResult.ToString();
        }

        private static string EscapeMarkdown(string value)
        {
            if (string.IsNullOrEmpty(value))
                return string.Empty;

            // "\r\n" is replaced before "\n" and "\r", so "a\r\nb" becomes "a<br>b" and not two
            // breaks.
            return value.Replace("|", "\\|").Replace("\r\n", "<br>").Replace("\n", "<br>").Replace("\r", "<br>");
        }
    }
}
