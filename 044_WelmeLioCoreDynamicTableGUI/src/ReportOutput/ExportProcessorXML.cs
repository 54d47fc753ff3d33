/*
 * Streams table data as an XML document into the export text storage. OutputOpen opens the
 * storage, wraps its Output in an indented XmlTextWriter and starts the root element. Each
 * RowOpen/RowClose pair then brackets one record element, which holds one child element per
 * CellOutput or CellError call, and OutputClose ends the root, flushes and closes the storage. The
 * writer is shared state, so OutputOpen must come first and OutputClose last. The column callbacks
 * write nothing, and element names come from column names cleaned into valid XML names.
 */
#region " Imports "

using System;
using System.Xml;
using System.Text.RegularExpressions;

using WelmeLio.Core.DynamicTable.DataOperation.Interfaces;
using WelmeLio.Core.DynamicTable.Extensions;
using WelmeLio.Core.DynamicTable.Interfaces;
using WelmeLio.Core.DynamicTable.ReportSource;

#endregion

namespace WelmeLio.Core.DynamicTable.GUI.ReportOutput
{
  public class ExportProcessorXML : IExportProcessor
  {
    private readonly IExportTextStorage _textStorage;
    private XmlTextWriter _twOut;
    /// <summary>
    /// Left unset, this is XmlEncoded, the enum's first member.
    /// </summary>
    private CellFormat _cellFormat;

    private string _strRootElementName = "Document";
    private string _strRecordElementName = "Row";
    private bool _bDisplayDataFormat = true;

    private readonly Regex _reCleanElement = new Regex("[^A-Za-z0-9_-]", RegexOptions.Compiled);
    private readonly char[] _acMarkers = { '<', '>', '&' };

    public ExportProcessorXML(IExportTextStorage textStorage)
    {
      _textStorage = textStorage;
    }

    #region IExportProcessor Members

    public IExportTextStorage Storage
    {
      get { return _textStorage; }
    }

    public string RootElementName
    {
      get { return _strRootElementName; }
      set { _strRootElementName = value; }
    }

    public string RecordElementName
    {
      get { return _strRecordElementName; }
      set { _strRecordElementName = value; }
    }

    public bool DisplayDataFormat
    {
      get
      {
        return _bDisplayDataFormat;
      }

      set
      {
        _bDisplayDataFormat = value;
      }
    }

    public CellFormat DataCellFormat
    {
      get
      {
        return _cellFormat;
      }

      set
      {
        _cellFormat = value;
      }
    }

    public void OutputOpen(ICellSource cellSource)
    {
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
      _twOut.WriteEndDocument();

      _twOut.Flush();

      // With the writer cleared, any row or cell call made before the next OutputOpen fails.
      _twOut = null;
      _textStorage.OutputClose(cellSource, bSucessful);
    }

    public void ColumnsOpen()
    {
    }

    public void ColumnOutput(int intColumn, Column colSource)
    {
    }

    public void ColumnsClose()
    {
    }

    public void RowOpen(int intRow)
    {
      _twOut.WriteStartElement(CleanElementName(_strRecordElementName));
    }

    public void CellOutput(int intRow, int intColumn, Column colSource, object objValue)
    {
      // A null value still gives an empty element, so every column appears in each record.
      _twOut.WriteStartElement(CleanElementName(colSource.Name));

      if (objValue != null)
      {
        string strOutput;

        // String columns are written as they are; other types use the column's display or edit
        // formatting, as DisplayDataFormat selects.
        strOutput = colSource.ColumnType == Column.StorageType.String? Convert.ToString(objValue):
                    _bDisplayDataFormat ? colSource.FormatValueForDisplay(objValue) : colSource.FormatValueForEdit(objValue);

        switch (_cellFormat)
        {
          case CellFormat.XmlEncoded:
            _twOut.WriteString(strOutput);
            break;

          case CellFormat.CDATADynamic:
            // Text with no <, > or & is written escaped as usual; any of those characters switches
            // it to a CDATA section.
            if (strOutput.IndexOfAny(_acMarkers) == -1)
            {
              _twOut.WriteString(strOutput);
            }
            else
            {
              _twOut.WriteCData(strOutput);
            }
            break;

          case CellFormat.CDATAAlways:
            _twOut.WriteCData(strOutput);
            break;

          case CellFormat.DirectText:
            // Raw output is not escaped, so markup in the value goes straight into the document.
            _twOut.WriteRaw(strOutput);
            break;

          default:
            _twOut.WriteString(strOutput);
            break;
        }
      }

      _twOut.WriteEndElement();
    }

    public void CellError(int intRow, int intColumn, Column colSource, Exception expError)
    {
      // Errors use the fixed element name Error in place of the column's element.
      _twOut.WriteStartElement("Error");
      _twOut.WriteString(expError.Message);
      _twOut.WriteEndElement();
    }

    public void RowClose(int intRow)
    {
      _twOut.WriteEndElement();
    }

    #endregion

    /// <summary>
    /// Removes each character outside ASCII letters, digits, _ and -, then adds a leading _ when
    /// the result is empty or starts with a digit or hyphen. For example, "2nd Qty" becomes
    /// "2ndQty" and then "_2ndQty", and an empty name becomes "_".
    /// </summary>
    private string CleanElementName(string strName)
    {
      string strClean = _reCleanElement.Replace(strName, string.Empty);
      return (strClean.Length == 0 || !(char.IsLetter(strClean[0]) || strClean[0] == '_')) ? "_" + strClean : strClean;
    }

    public enum CellFormat
    {
      XmlEncoded,
      CDATADynamic,
      CDATAAlways,
      DirectText
    }
  }
}
