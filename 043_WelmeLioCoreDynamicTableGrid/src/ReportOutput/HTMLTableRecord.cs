/*
 * Renders one record of a cell source as a two-column HTML table, with one row per column: the
 * encoded column name as a label on the left and the formatted value on the right. The output is
 * built in a StringBuilder held in an instance field, which is cleared at the end of each call, so
 * calls on one instance must not overlap. The optional page wrapper and the style block come from
 * HTMLElements, as in the streamed exporter.
 */
using System;
using System.Net;
using System.Text;

using WelmeLio.Core.DynamicTable.Extensions;
using WelmeLio.Core.DynamicTable.Interfaces;
using WelmeLio.Core.DynamicTable.ReportSource;
using WelmeLio.Core.Text.TokenParser.Specialised;

namespace WelmeLio.Core.DynamicTable.Grid.ReportOutput
{
    public class HTMLTableRecord
    {
        private readonly StringBuilder m_twOut;
        private bool m_bFullPage;
        private string m_strHeaderFontName = "Arial";
        private string m_strBodyFontName = "Arial";
        readonly LinkProcessor _linkProcessor = new LinkProcessor("<br/>");

        public HTMLTableRecord(bool bFullPage)
        {
            m_twOut = new StringBuilder();
            m_bFullPage = bFullPage;
        }

        public string HeaderFontName
        {
            get => m_strHeaderFontName;
            set => m_strHeaderFontName = value;
        }

        public string BodyFontName
        {
            get => m_strBodyFontName;
            set => m_strBodyFontName = value;
        }

        public bool FullPage
        {
            get => m_bFullPage;
            set => m_bFullPage = value;
        }

        public string FormatRecord(ICellSource dsSource, int nRecordNumber)
        {
            string strValue = string.Empty;

            if (m_bFullPage)
            {
                m_twOut.Append(HTMLElements.GetPageOpen());
            }

            m_twOut.Append(HTMLElements.GetPageStlye(m_strBodyFontName));
            m_twOut.AppendLine("<TABLE WIDTH=\"100%\">");

            //make Robust
            nRecordNumber = Math.Max(nRecordNumber, 0);
            // Together with the Max above, this clamps the index to 0..Rows.Count-1: 7 with 5 rows
            // gives 4, and -2 gives 0, but with no rows the result is -1.
            nRecordNumber = Math.Min(nRecordNumber, dsSource.Rows.Count - 1);

            foreach (var column in dsSource.Columns)
            {
                m_twOut.AppendLine("<TR>");

                m_twOut.Append("<TD class=\"Label\">");
                m_twOut.Append(WebUtility.HtmlEncode(column.Name));
                m_twOut.AppendLine("</TD>");

                m_twOut.Append("<TD WIDTH=\"100%\">");

                // get the string representation of the value 
                // with the proper formating of the data
                try
                {
                    // Any exception from reading or formatting a value is caught per column and
                    // written as #Error: [message]#, so the remaining columns still render.
                    object value = dsSource.GetValue(nRecordNumber, column);

                    if (value == null)
                    {
                        // NullText is written as it stands, without encoding.
                        strValue = column.NullText;
                    }
                    else if (column.ColumnType == Column.StorageType.Text)
                    {
                        strValue = _linkProcessor.ProcessString(WebUtility.HtmlEncode(Convert.ToString(value)));

                    }
                    else
                    {
                        // Non-text values always use display formatting here, never edit
                        // formatting.
                        strValue = WebUtility.HtmlEncode(column.FormatValueForDisplay(value));
                    }
                }
                catch (Exception exp)
                {
                    strValue = "#Error: [" + exp.Message + "]#";
                }

                m_twOut.Append(strValue);
                m_twOut.AppendLine("</TD>");

                m_twOut.AppendLine("</TR>");
            }

            m_twOut.AppendLine("</TABLE>");

            if (m_bFullPage)
            {
                m_twOut.Append(HTMLElements.GetPageClose());
            }

            string strReturnValue = m_twOut.ToString();

            // Clearing the builder lets the next call start from an empty buffer.
            m_twOut.Length = 0;

            return strReturnValue;
        }
    }
}
