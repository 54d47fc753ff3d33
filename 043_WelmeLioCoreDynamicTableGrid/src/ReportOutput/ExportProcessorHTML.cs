/*
 * Writes a grid export as an HTML table into a text storage, one callback at a time. OutputOpen
 * opens the storage and writes the optional page header, the shared style block and the table
 * start. ColumnsOpen, ColumnOutput and ColumnsClose then write the header row. RowOpen, CellOutput
 * or CellError, and RowClose write each data row, and OutputClose ends the table and page before
 * closing the storage. Each call writes its tags straight to the storage's Output writer with no
 * checks on nesting, so callers must keep this order.
 */
using System;
using System.Net;

using WelmeLio.Core.DynamicTable.DataOperation.Interfaces;
using WelmeLio.Core.DynamicTable.Extensions;
using WelmeLio.Core.DynamicTable.Interfaces;
using WelmeLio.Core.DynamicTable.ReportSource;
using WelmeLio.Core.Measurement.Distance;
using WelmeLio.Core.Text.TokenParser.Specialised;

namespace WelmeLio.Core.DynamicTable.Grid.ReportOutput
{
    public class ExportProcessorHTML : IExportProcessor
    {
        /// <summary>
        /// Sets how CellOutput treats a cell's text: HtmlEncoded escapes it (text cells through the
        /// link processor), while DirectText writes it unchanged, so that text must already be
        /// valid markup.
        /// </summary>
        public enum CellFormat
        {
            HtmlEncoded,
            DirectText
        }

        private readonly IExportTextStorage _textStorage;
        private string _strBodyFontName = "Arial";
        private bool _bFullPage;
        private bool _bDisplayDataFormat = true;
        /// <summary>
        /// Left at its default value, so cells start out HtmlEncoded.
        /// </summary>
        private CellFormat _cellFormat;
        readonly LinkProcessor _linkProcessor = new LinkProcessor("<br/>");

        /// <summary>
        /// FullPage stays false here, so only the style block and table are written, with no HTML,
        /// HEAD or BODY wrapper.
        /// </summary>
        public ExportProcessorHTML(IExportTextStorage textStorage)
        {
            _textStorage = textStorage;
        }

        public ExportProcessorHTML(IExportTextStorage textStorage, bool bFullPage)
        {
            _textStorage = textStorage;
            _bFullPage = bFullPage;
        }

        public IExportTextStorage Storage => _textStorage;

        public string BodyFontName
        {
            get => _strBodyFontName;
            set => _strBodyFontName = value;
        }

        public bool FullPage
        {
            get => _bFullPage;
            set => _bFullPage = value;
        }

        public bool DisplayDataFormat
        {
            get => _bDisplayDataFormat;
            set => _bDisplayDataFormat = value;
        }

        public CellFormat DataCellFormat
        {
            get => _cellFormat;
            set => _cellFormat = value;
        }

        #region IExportProcessor Members

        public void OutputOpen(ICellSource cellSource)
        {
            // The storage must be opened first, because every later write goes through its Output
            // writer.
            _textStorage.OutputOpen(cellSource);

            if (_bFullPage)
            {
                _textStorage.Output.WriteLine(HTMLElements.GetPageOpen());
            }

            // The style block is written even without a full page, so a table fragment still
            // carries the RO, RE and alignment class rules it uses.
            _textStorage.Output.WriteLine(HTMLElements.GetPageStlye(_strBodyFontName));
            _textStorage.Output.WriteLine("<TABLE>");
        }

        public void OutputClose(ICellSource cellSource, bool bSucessful)
        {
            _textStorage.Output.WriteLine("</TABLE>");

            if (_bFullPage)
            {
                _textStorage.Output.WriteLine(HTMLElements.GetPageClose());
            }

            // The storage is closed last, after the closing tags have been written into it.
            _textStorage.OutputClose(cellSource, bSucessful);
        }

        public void ColumnsOpen()
        {
            _textStorage.Output.WriteLine("<TR>");
        }

        public void ColumnOutput(int intColumn, Column colSource)
        {
            _textStorage.Output.Write("<TH");

            if (!colSource.AutoWidth)
            {
                // Converts the column's output width to pixels and rounds it to whole pixels, so
                // 120.4 is written as width=120px.
                var width = Length<Measurement.Distance.Units.Machine.Pixel>.FromLength(colSource.OuputWidth);
                _textStorage.Output.Write(" width=");
                _textStorage.Output.Write(Math.Round(width.Value, 0));
                _textStorage.Output.Write("px");
            }

            // This space separates the tag name, or the width attribute, from the class attribute.
            _textStorage.Output.Write(" ");

            // Header cells are never wrapped, and a column with no alignment gets left alignment,
            // which gives class="DL".
            _textStorage.Output.Write(
                HTMLElements.Format_Allignment(
                    colSource.Alignment ?? Column.HAlignment.Left,
                    false));

            _textStorage.Output.Write(">");
            // The column name is HTML-encoded directly into the writer.
            WebUtility.HtmlEncode(colSource.Name, _textStorage.Output);
            _textStorage.Output.WriteLine("</TH>");
        }

        public void ColumnsClose()
        {
            _textStorage.Output.WriteLine("</TR>");
        }

        public void RowOpen(int intRow)
        {
            _textStorage.Output.Write("<TR class=\"");
            // Even rows get RO (light grey) and odd rows get RE (white), so row 0 is grey.
            _textStorage.Output.Write(intRow % 2 == 0 ? "RO" : "RE");
            _textStorage.Output.WriteLine("\">");
        }

        public void CellOutput(int intRow, int intColumn, Column colSource, object objValue)
        {
            string strValue;

            // A null value uses the column's NullText, which is still encoded below in HtmlEncoded
            // mode.
            if (objValue == null)
            {
                strValue = colSource.NullText;
            }

            else if (colSource.ColumnType == Column.StorageType.Text)
            {
                // String columns are converted directly and skip display formatting.
                strValue = Convert.ToString(objValue);
            }

            else
            {
                // DisplayDataFormat chooses between display formatting and edit formatting for
                // non-text values.
                strValue = _bDisplayDataFormat
                        ? colSource.FormatValueForDisplay(objValue)
                        : colSource.FormatValueForEdit(objValue);
            }

            switch (_cellFormat)
            {
                case CellFormat.HtmlEncoded:
                    // Text cells are encoded by the link processor itself (around the anchor
                    // markup it adds), other cells here. Null text is encoded too.
                    if (colSource.ColumnType == Column.StorageType.Text)
                    {
                        strValue = _linkProcessor.ProcessString(strValue);
                    }
                    else
                    {
                        strValue = WebUtility.HtmlEncode(strValue);
                    }
                    break;
                case CellFormat.DirectText:
                    break;
            }

            _textStorage.Output.Write("<TD");
            _textStorage.Output.Write(" ");

            // Wrapping is set per column, and a null AllowWrap means no wrap; for example, Right
            // alignment with wrapping gives class="DRW".
            _textStorage.Output.Write(
                HTMLElements.Format_Allignment(
                    colSource.Alignment ?? Column.HAlignment.Left,
                    colSource.AllowWrap ?? false));

            _textStorage.Output.Write(">");
            // In DirectText mode the value is written exactly as formatted.
            _textStorage.Output.Write(strValue);
            _textStorage.Output.WriteLine("</TD>");
        }

        public void CellError(int intRow, int intColumn, Column colSource, Exception expError)
        {
            _textStorage.Output.Write("<TD>");

            // The error cell has no alignment class; the exception message is placed between the
            // #Error: [ and ]# markers as it stands, whatever the CellFormat.
            _textStorage.Output.Write("#Error: [" + expError.Message + "]#");
            _textStorage.Output.WriteLine("</TD>");
        }


        public void RowClose(int intRow)
        {
            _textStorage.Output.WriteLine("</TR>");
        }

        #endregion
    }
}
