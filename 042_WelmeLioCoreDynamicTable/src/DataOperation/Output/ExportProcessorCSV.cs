/*
 * Writes a cell source as delimited text to an IExportTextStorage, driven by ExportPump's sequence
 * of calls: OutputOpen, header columns, then for each row RowOpen, CellOutput or CellError, and
 * RowClose, and finally OutputClose. OutputOpen must come first because it resolves the delimiter
 * strings and creates the cell formatter. A line break is written before each row rather than
 * after it, so the text has no trailing break unless AppendExtraLine is set. Each field is
 * surrounded by the open and close strings when the formatter asks for it or when AlwaysSurround
 * is set.
 */
using System;
using WelmeLio.Core.DynamicTable.DataOperation.Interfaces;
using WelmeLio.Core.DynamicTable.Extensions;
using WelmeLio.Core.DynamicTable.Interfaces;
using WelmeLio.Core.DynamicTable.ReportSource;
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.TextTable.Shared;
using WelmeLio.Core.TextTable.TabularFormat;

namespace WelmeLio.Core.DynamicTable.DataOperation.Output
{
  public class ExportProcessorCSV : IExportProcessor
  {
    private readonly IExportTextStorage _textStorage;
    private readonly DelimeterSet _taSeparators;
    private readonly LineBreak.Format _breakRow;
    private readonly LineBreak.Format _breakCell;
    /// <summary>
    /// Worked out once from the row break format in the constructor.
    /// </summary>
    private readonly string _strLineBreak = string.Empty;
    
    /// <summary>
    /// These three stay empty until Output_Initialise fills them from the delimiter set.
    /// </summary>
    private string _strFieldOpen = string.Empty;
    private string _strFieldClose = string.Empty;
    private string _strFieldSeparate = string.Empty;

    private CellFormater _fieldProcessor;

    private bool _bIncludeHeaders = true;
    private bool _bAlwaysSurround = false;
    private bool _bDisplayDataFormat = false;
    private bool _bAppendExtraLine = false;

    /// <summary>
    /// Both row and cell breaks default to the environment's line-break format.
    /// </summary>
    public ExportProcessorCSV( IExportTextStorage textStorage, DelimeterSet taSeparators )
      : this( textStorage, taSeparators, LineBreak.EnvironmentFormat, LineBreak.EnvironmentFormat )
    {
    }

    public ExportProcessorCSV(
      IExportTextStorage textStorage,
      DelimeterSet taSeparators,
      LineBreak.Format breakRow,
      LineBreak.Format breakCell
      )
    {
      _textStorage = textStorage;
      _taSeparators = taSeparators;
      
      _breakRow = breakRow;
      _strLineBreak = LineBreak.FormatToString( _breakRow );
      
      // Passed to the CellFormater, which handles line breaks inside a field.
      _breakCell = breakCell;
    }

    public IExportTextStorage Storage
    {
      get { return ( _textStorage ); }
    }

    public LineBreak.Format BreakFormatRow
    {
      get { return ( _breakRow ); }
    }

    public LineBreak.Format BreakFormatCell
    {
      get { return ( _breakCell ); }
    }

    public bool IncludeHeaders
    {
      get { return ( _bIncludeHeaders ); }
      set { _bIncludeHeaders = value; }
    }
    public bool AlwaysSurround
    {
      get { return ( _bAlwaysSurround ); }
      set { _bAlwaysSurround = value; }
    }
    public bool UseDisplayFormat
    {
      get { return ( _bDisplayDataFormat ); }
      set { _bDisplayDataFormat = value; }
    }
    public bool AppendExtraLine
    {
      get { return ( _bAppendExtraLine ); }
      set { _bAppendExtraLine = value; }
    }

    public void OutputOpen( ICellSource cellSource )
    {
      _textStorage.OutputOpen( cellSource );
      Output_Initialise( );
    }

    public void OutputClose( ICellSource cellSource, bool bSucessful )
    {
      // Written before the storage is closed, while its writer is still open.
      if( _bAppendExtraLine )
      {
        _textStorage.Output.Write( _strLineBreak );
      }
      _textStorage.OutputClose( cellSource, bSucessful );
    }


    public void ColumnsOpen( )
    {
    }

    public void ColumnOutput( int intColumn, Column colSource )
    {
      // This processor's own flag; when it is false, header calls write nothing.
      if( _bIncludeHeaders )
      {
        if( intColumn > 0 )
        {
          _textStorage.Output.Write( _strFieldSeparate );
        }
        Output_Cell( colSource.Name );
      }
    }
    public void ColumnsClose( )
    {
    }

    public void RowOpen( int intRow )
    {
      // Row 0 gets no leading break when there is no header line from this processor, so the text
      // does not start with an empty line.
      if( _bIncludeHeaders || ( intRow > 0 ) )
      {
        _textStorage.Output.Write( _strLineBreak );
      }
    }
    public void CellOutput(
      int intRow,
      int intColumn,
      Column colSource,
      object objValue
      )
    {
      string strCell;
      // A null value becomes the column's NullText in display mode and an empty field otherwise.
      if( objValue == null )
      {
        strCell =
          _bDisplayDataFormat
          ? colSource.NullText
          : string.Empty;
      }
      else
      {
        // Text values are converted as they are, while other types use the column's display or
        // edit formatting.
        switch( colSource.ColumnType )
        {
          case Column.StorageType.Text:
            strCell =
              Convert.ToString( objValue );
            break;

          default:
            strCell =
              _bDisplayDataFormat
              ? colSource.FormatValueForDisplay( objValue )
              : colSource.FormatValueForEdit( objValue );
            break;
        }
      }
      // The separator is written before every cell except the first, which leaves no trailing
      // separator. It follows the formatting, so a cell that fails there leaves its separator to
      // CellError.
      if( intColumn > 0 )
      {
        _textStorage.Output.Write( _strFieldSeparate );
      }
      Output_Cell( strCell );
    }
    /// <summary>
    /// The error text is written between the open and close strings directly, without going through
    /// the cell formatter or AlwaysSurround.
    /// </summary>
    public void CellError(
      int intRow,
      int intColumn,
      Column colSource,
      Exception expError
      )
    {
      if( intColumn > 0 )
      {
        _textStorage.Output.Write( _strFieldSeparate );
      }
      _textStorage.Output.Write( _strFieldOpen );
      _textStorage.Output.Write( "#Error: [" + expError.Message + "]#" );
      _textStorage.Output.Write( _strFieldClose );
    }

    public void RowClose( int intRow )
    {
    }


    /// <summary>
    /// When only one of the open and close strings is set, the other copies it; for example, an
    /// open of "\"" with an empty close gives "\"" for both.
    /// </summary>
    private void Output_Initialise( )
    {
      _strFieldOpen = _taSeparators.FieldOpenString;
      _strFieldClose = _taSeparators.FieldCloseString;
      _strFieldSeparate = _taSeparators.FieldSeparateString;

      if( (_strFieldOpen.Length > 0) && (_strFieldClose.Length == 0) )
      {
        _strFieldClose = _strFieldOpen;
      }
      if( ( _strFieldOpen.Length == 0 ) && ( _strFieldClose.Length > 0 ) )
      {
        _strFieldOpen = _strFieldClose;
      }
      // A new formatter is created for each output, using the current delimiters and cell break
      // format.
      _fieldProcessor = new CellFormater( _taSeparators, _breakCell );
    }

    /// <summary>
    /// ProcessString returns the text to write and whether it needs surrounding. An empty field
    /// that is surrounded comes out as the open and close strings with nothing between them; an
    /// empty field that is not surrounded writes nothing.
    /// </summary>
    private void Output_Cell( string strContent )
    {
      bool bSurround;
      string strOut = _fieldProcessor.ProcessString( strContent, out bSurround );

      if( _bAlwaysSurround )
      {
        bSurround = true;
      }

      if( bSurround )
      {
        _textStorage.Output.Write( _strFieldOpen );
      }
      if( !String.IsNullOrEmpty( strOut ) )
      {
        _textStorage.Output.Write( strOut );
      }
      if( bSurround )
      {
        _textStorage.Output.Write( _strFieldClose );
      }
    }
  } //public class ExportProcessorCSV : IExportProcessor
}
