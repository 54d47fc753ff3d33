using System;
using System.Xml;

using WelmeLio.Core.DynamicTable.Extensions;
using WelmeLio.Core.DynamicTable.Interfaces;
using WelmeLio.Core.DynamicTable.ReportSource;
using WelmeLio.Core.DynamicTable.DataOperation.Interfaces;

namespace WelmeLio.Core.DynamicTable.Grid.ReportOutput
{
    /// <summary>
    /// eXtensible Markup Language (XML) report export processor
    /// </summary>
    /// <remarks>
    /// Do NOT share an instance of this class between two instances of the
    /// GridTable.  It has a variable which records the output of the XML output.
    /// </remarks>
    public class ExportProcessorXML : IExportProcessor
    {
        private readonly IExportTextStorage _textStorage;
        /// <summary>
        /// Holds the writer only between OutputOpen and OutputClose. Every row and cell method uses
        /// it, so they may only be called while output is open.
        /// </summary>
        private XmlTextWriter _twOut = null;

        private string _strRootElementName = "Document";
        private string _strRecordElementName = "Row";
        private bool _bDisplayDataFormat = true;
        private CellFormat _cellFormat = CellFormat.XmlEncoded;

        /// <summary>
        /// Any character other than an ASCII letter, digit, hyphen or underscore is removed from
        /// element names, so a column named "Unit Price ($)" is written as the element "UnitPrice".
        /// </summary>
        private readonly System.Text.RegularExpressions.Regex _reCleanElement = new System.Text.RegularExpressions.Regex(@"[^A-Za-z0-9-_]", System.Text.RegularExpressions.RegexOptions.Compiled);
        private readonly char[] _acMarkers = new char[] { '<', '>', '&' };

        /// <summary>
        /// Format options for exporting cell contents to XML
        /// </summary>
        public enum CellFormat
        {
            /// <summary>
            /// Output data as properly XML encoded text
            /// </summary>
            XmlEncoded,

            /// <summary>
            /// Output data as properly XML encoded text, but wrap data in CDATA if any part of it would not ordinarily
            /// be properly encoded.
            /// </summary>
            CDATADynamic,

            /// <summary>
            /// Output all cells as character data (CDATA)
            /// </summary>
            CDATAAlways,

            /// <summary>
            /// Output all cells as string data.  Do not validate the cell does not contain XML transcendant markers.  This
            /// could create corrupted XML output.
            /// </summary>
            DirectText
        }

        public ExportProcessorXML(IExportTextStorage textStorage)
        {
            _textStorage = textStorage;
        }

        public IExportTextStorage Storage => _textStorage;

        /// <summary>
        /// Name of the root element of the document
        /// </summary>
        public string RootElementName { get => _strRootElementName; set => _strRootElementName = value; }

        /// <summary>
        /// Name of the record element data is stored in for each row
        /// </summary>
        public string RecordElementName { get => _strRecordElementName; set => _strRecordElementName = value; }

        /// <summary>
        /// Whether or not to use the column's DataFormat property when stringizing column values for output
        /// </summary>
        public bool DisplayDataFormat { get => _bDisplayDataFormat; set => _bDisplayDataFormat = value; }

        /// <summary>
        /// Format to use when outputting CData
        /// </summary>
        public CellFormat DataCellFormat { get => _cellFormat; set => _cellFormat = value; }

        public void OutputOpen(ICellSource cellSource)
        {
            // The storage must be opened first because the writer below is built on its Output.
            _textStorage.OutputOpen(cellSource);

            _twOut = new XmlTextWriter(_textStorage.Output);
            _twOut.Formatting = Formatting.Indented;

            // Passing true writes standalone="yes" in the XML declaration.
            _twOut.WriteStartDocument(true);
            _twOut.WriteStartElement(CleanElementName(_strRootElementName));
        }

        public void OutputClose(ICellSource cellSource, bool bSucessful)
        {
            _twOut.WriteEndElement();
            // WriteEndDocument closes any elements still open, so a close after a partial row
            // still ends the document.
            _twOut.WriteEndDocument();
            // Flush before handing back to the storage so all buffered XML reaches its output
            // before the storage closes it.
            _twOut.Flush();
            _twOut = null;

            _textStorage.OutputClose(cellSource, bSucessful);
        }

        /// <summary>
        /// Perform any translation when the output of Column names is opened
        /// </summary>
        public void ColumnsOpen()
        {
            // XML ignores this since the column names are written as each cell's element name
        }

        /// <summary>
        /// Translation that occurs for each column's name when outputting
        /// </summary>
        /// <param name="intColumn">column being output</param>
        /// <param name="colSource">column defintion</param>
        public void ColumnOutput(int intColumn, Column colSource)
        {
            // XML ignores this since the column names are written as each cell's element name
        }

        /// <summary>
        /// Perform any translation when the output of Column names is closed
        /// </summary>
        public void ColumnsClose()
        {
            // XML ignores this since the column names are written as each cell's element name
        }

        /// <summary>
        /// Indicate that we are about to output a record
        /// </summary>
        /// <param name="intRow">The row which is being output</param>
        public void RowOpen(int intRow)
        {
            // Every row element gets the same cleaned record name, "Row" by default.
            _twOut.WriteStartElement(CleanElementName(_strRecordElementName));
        }

        /// <summary>
        /// Output a single cell 
        /// </summary>
        /// <param name="intRow">The row being output</param>
        /// <param name="intColumn">The column being output</param>
        /// <param name="colSource">The column being output</param>
        /// <param name="objValue">The value being output</param>
        public void CellOutput(int intRow, int intColumn, Column colSource, object objValue)
        {
            // The element name comes from the column name with invalid characters removed, so two
            // columns whose names differ only in those characters are written with the same
            // element name.
            _twOut.WriteStartElement(CleanElementName(colSource.Name));

            // A null value writes an empty element for the column, such as <Name />.
            if (objValue != null)
            {
                string strValue;

                switch (colSource.ColumnType)
                {
                    case Column.StorageType.Text:
                        // String columns are written as stored, without the column's display or
                        // edit formatting.
                        strValue = Convert.ToString(objValue);
                        break;

                    default:
                        // DisplayDataFormat picks the column's display format when true and its
                        // edit format when false.
                        strValue = _bDisplayDataFormat ? colSource.FormatValueForDisplay(objValue) : colSource.FormatValueForEdit(objValue);
                        break;
                }

                switch (_cellFormat)
                {
                    case CellFormat.XmlEncoded:
                        _twOut.WriteString(strValue);
                        break;

                    case CellFormat.CDATADynamic:
                        // Only '<', '>' and '&' trigger CDATA here. "a<b" is written as
                        // <![CDATA[a<b]]>, while "abc" or a value holding quotes goes through
                        // WriteString and is entity-encoded by the writer.
                        if (strValue.IndexOfAny(_acMarkers) != -1)
                        {
                            // This value needs to be put in a CData element since it contains markers used 
                            // for elements and other encoding
                            _twOut.WriteCData(strValue);
                        }
                        else
                        {
                            // This is a straight-forward string alone must be safe to store.  There is no need to encode
                            // it to any degree
                            _twOut.WriteString(strValue);
                        }
                        break;

                    case CellFormat.CDATAAlways:
                        _twOut.WriteCData(strValue);
                        break;

                    case CellFormat.DirectText:
                        // WriteRaw writes the value with no escaping, so a value such as "a<b"
                        // goes into the document unchanged.
                        _twOut.WriteRaw(strValue);
                        break;
                }
            }

            _twOut.WriteEndElement();
        }

        /// <summary>
        /// Called to continue outputting cells outside of the transaction to read them
        /// </summary>
        /// <param name="intRow">The row being output</param>
        /// <param name="intColumn">The column being output</param>
        /// <param name="colSource">The column being output</param>
        /// <param name="expError">The error which was generated when outputting the cell</param>
        public void CellError(int intRow, int intColumn, Column colSource, Exception expError)
        {
            // The literal name "Error" is written in the current row in place of the cell's column
            // element, and the message is entity-encoded whatever DataCellFormat is.
            _twOut.WriteStartElement("Error");
            _twOut.WriteString(expError.Message);
            _twOut.WriteEndElement();
        }

        /// <summary>
        /// Indicate that we are finished outputting a record
        /// </summary>
        /// <param name="intRow">The row which was output</param>
        public void RowClose(int intRow)
        {
            // Ends the record element opened in RowOpen, so each RowOpen needs exactly one
            // matching RowClose.
            _twOut.WriteEndElement();
        }

        private string CleanElementName(string strName)
        {
            string strClean = _reCleanElement.Replace(strName, string.Empty);
            return (strClean.Length == 0 || !(char.IsLetter(strClean[0]) || strClean[0] == '_')) ? "_" + strClean : strClean;
        }
    }
}
