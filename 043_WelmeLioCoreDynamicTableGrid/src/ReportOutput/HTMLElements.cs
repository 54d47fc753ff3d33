/*
 * Builds the fixed HTML fragments that the exporters share: the page open and close, one style
 * block, and alignment class attributes. The class names returned by Format_Allignment match rules
 * in the style block, so the two must change together. RO and RE supply the alternating row
 * colours, and Label styles the name column of the record view. Callers write GetPageOpen, then
 * GetPageStlye, then their content, and GetPageClose only if they wrote the opening.
 */
using System;
using System.Diagnostics;
using System.Text;

using WelmeLio.Core.DynamicTable.ReportSource;
using WelmeLio.Core.Text.Extensions;

namespace WelmeLio.Core.DynamicTable.Grid.ReportOutput
{
    public static class HTMLElements
    {
        /// <summary>
        /// The title is left empty, and the Generator and Author meta values come from the current
        /// process name and Environment.UserName, inserted without encoding.
        /// </summary>
        public static string GetPageOpen()
        {
            StringBuilder twOut = new StringBuilder();
            Process process = Process.GetCurrentProcess();

            twOut.AppendLine("<HTML>");
            twOut.AppendLine("<HEAD>");
            twOut.AppendLine("<TITLE></TITLE>");
            twOut.AppendLine("<META HTTP-EQUIV=\"Content-Type\" CONTENT=\"text/html; charset=utf-8\">");
            twOut.Append("<META NAME=\"Generator\" CONTENT=\"");
            twOut.Append(process.ProcessName);
            twOut.AppendLine("\">");
            twOut.Append("<META NAME=\"Author\" CONTENT=\"");
            twOut.Append(Environment.UserName);
            twOut.AppendLine("\">");
            twOut.AppendLine("</HEAD>");
            twOut.AppendLine("<BODY>");

            return twOut.ToString();
        }

        /// <summary>
        /// The font name is placed inside double quotes in a rule that sets 9pt text for body,
        /// header cells, data cells and links.
        /// </summary>
        public static string GetPageStlye(string strBodyFontName)
        {
            StringBuilder twOut = new StringBuilder();

            twOut.AppendLine("<STYLE>");

            twOut.AppendLine("body, th, td, a");
            twOut.AppendLine("{");
            twOut.AppendLine("    font-size: 9pt;");
            twOut.AppendLine("    font-family: \"" + strBodyFontName + "\";");
            twOut.AppendLine("}");

            twOut.AppendLine("table");
            twOut.AppendLine("{");
            twOut.AppendLine("    width: 100%;");
            twOut.AppendLine("    margin: 1px;");
            twOut.AppendLine("    border: gray 1px solid;");
            twOut.AppendLine("    border-spacing: 1px;");
            twOut.AppendLine("    border-collapse: collapse;");
            twOut.AppendLine("    background-color: white;");
            twOut.AppendLine("}");

            twOut.AppendLine("table th");
            twOut.AppendLine("{");
            twOut.AppendLine("    border: gray 1px solid;");
            twOut.AppendLine("    font-weight: bold;");
            twOut.AppendLine("    background-color: #DFDDDD;");
            twOut.AppendLine("    padding: 1px;");
            twOut.AppendLine("    vertical-align: top;");
            twOut.AppendLine("}");

            twOut.AppendLine("table td");
            twOut.AppendLine("{");
            twOut.AppendLine("    border: gray 1px solid;");
            twOut.AppendLine("    padding: 1px;");
            twOut.AppendLine("    vertical-align: top;");
            twOut.AppendLine("}");

            twOut.AppendLine("table tr");
            twOut.AppendLine("{");
            twOut.AppendLine("    height: 1.1em;");
            twOut.AppendLine("}");

            // RowOpen picks RO or RE from the parity of the row index.
            twOut.AppendLine(".RO { background-color: #EFEEEE; }");
            twOut.AppendLine(".RE { background-color: white; }");

            twOut.AppendLine(".Label");
            twOut.AppendLine("{");
            twOut.AppendLine("    font-weight: bold;");
            twOut.AppendLine("    background-color: #DFDDDD;");
            twOut.AppendLine("    white-space: nowrap;");
            twOut.AppendLine("}");

            // The W variants let text wrap, while the plain DL, DC and DR variants below add
            // nowrap.
            twOut.AppendLine(".DLW { text-align: left; }");
            twOut.AppendLine(".DCW { text-align: center; }");
            twOut.AppendLine(".DRW { text-align: right; }");

            twOut.AppendLine(".DL { text-align: left; white-space: nowrap; }");
            twOut.AppendLine(".DC { text-align: center; white-space: nowrap; }");
            twOut.AppendLine(".DR { text-align: right; white-space: nowrap; }");

            twOut.AppendLine("</STYLE>");

            return twOut.ToString();
        }

        public static string GetPageClose()
        {
            StringBuilder twOut = new StringBuilder();

            twOut.AppendLine("</BODY>");
            twOut.AppendLine("</HTML>");

            return twOut.ToString();
        }

        /// <summary>
        /// Maps an alignment and a wrap flag to a class attribute: Center without wrap gives
        /// class="DC", and with wrap gives class="DCW".
        /// </summary>
        public static string Format_Allignment(Column.HAlignment caAlignment, bool bWrap)
        {
            if (!bWrap)
            {
                switch (caAlignment)
                {
                    case Column.HAlignment.Left:
                        return "class=\"DL\"";

                    case Column.HAlignment.Center:
                        return "class=\"DC\"";

                    case Column.HAlignment.Right:
                        return "class=\"DR\"";
                }
            }

            else
            {
                switch (caAlignment)
                {
                    case Column.HAlignment.Left:
                        return "class=\"DLW\"";

                    case Column.HAlignment.Center:
                        return "class=\"DCW\"";

                    case Column.HAlignment.Right:
                        return "class=\"DRW\"";
                }
            }

            // This is reached only for alignment values other than Left, Center and Right, and
            // leaves the tag without a class.
            return string.Empty;
        }

        /// <summary>
        /// Replaces each match of the shared line-break expression with &lt;BR&gt;; the rest of the
        /// text is not encoded here.
        /// </summary>
        public static string Format_MultiLine(string strValue)
        {
            return LineBreak.Expression.Replace(strValue, "<BR>");
        }
    }
}
