/*
 * Writes a cell source as fixed-width text. Each header and cell is padded with spaces, or cut, to
 * that column's width from a ColumnCharWidthCollection, with no separators between fields.
 * ExportPump drives it in the same order of calls as the other processors. A line break is written
 * before every row. Line breaks inside Text values are replaced by "|" so that each record stays
 * on one line.
 */
using System.Text;
using System;
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.DynamicTable.DataOperation.Interfaces;
using WelmeLio.Core.DynamicTable.ReportSource;
using WelmeLio.Core.DynamicTable.Interfaces;
using WelmeLio.Core.DynamicTable.Extensions;

namespace WelmeLio.Core.DynamicTable.DataOperation.Output
{
  public class ExportProcessorFixedWidth : IExportProcessor
  {
    private readonly IExportTextStorage _textStorage;
    
    private readonly ColumnCharWidthCollection _columnCharWidths;

    private bool _bDisplayDataFormat = false;
    private bool _bAppendExtraLine = false;

    /// <summary>
    /// Reused for every field and emptied after each write.
    /// </summary>
    private readonly StringBuilder _sbCell = new StringBuilder();
    /// <summary>
    /// Set to true here and again in Output_Initialise and never set false in this class, so
    /// multi-line text is always flattened.
    /// </summary>
    private bool _bRemoveCR = true;

    public ExportProcessorFixedWidth( IExportTextStorage textStorage, ColumnCharWidthCollection columnCharWidths )
    {
      _textStorage = textStorage;
      _columnCharWidths = columnCharWidths;
    }

    public IExportTextStorage Storage
    {
      get { return _textStorage; }
    }

    public bool UseDataFormat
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
      if( _bAppendExtraLine )
      {
        _textStorage.Output.Write( Environment.NewLine );
      }
      _textStorage.OutputClose( cellSource, bSucessful );
    }


    public void ColumnsOpen( )
    {
    }

    public void ColumnOutput( int intColumn, Column colSource )
    {
      Output_Cell( colSource, colSource.Name );
    }

    public void ColumnsClose( )
    {
    }


    /// <summary>
    /// Writes the break before every row, including row 0; that break also ends the header line.
    /// </summary>
    public void RowOpen( int intRow )
    {
      _textStorage.Output.Write( Environment.NewLine );
    }

    public void CellOutput(
      int intRow,
      int intColumn,
      Column colSource,
      object objValue
      )
    {
      string strCell;
      if( objValue == null )
      {
        // A null value becomes the column's NullText in display mode and an empty field otherwise.
        strCell = _bDisplayDataFormat ? colSource.NullText : string.Empty;
      }
      else
      {
        switch( colSource.ColumnType )
        {
          case Column.StorageType.Text:
            strCell = Format_MultiLine( Convert.ToString( objValue ) );
            break;
          default:
            strCell = _bDisplayDataFormat
              ? colSource.FormatValueForDisplay( objValue )
              : colSource.FormatValueForEdit( objValue );
            break;
        }
      }

      Output_Cell( colSource, strCell );
    }
    public void CellError(
      int intRow,
      int intColumn,
      Column colSource,
      Exception expError
      )
    {
      // The error text is fitted to the column width like any other value, so a long message is
      // cut.
      Output_Cell( colSource, "#Error: [" + expError.Message + "]#" );
    }

    public void RowClose( int intRow )
    {
    }


    private void Output_Initialise( )
    {
      _bRemoveCR = true;
    }

    /// <summary>
    /// A width of 5 turns "ab" into "ab   " and "abcdefg" into "abcde", so every field takes
    /// exactly its column's width and the columns line up.
    /// </summary>
    private void Output_Cell( Column colSource, string strContent )
    {
      int nWidth = _columnCharWidths[ colSource ];

      if( strContent.Length <= nWidth )
      {
        _sbCell.Append( strContent );
        _sbCell.Append( ' ', nWidth - strContent.Length );
      }
      else
      {
        _sbCell.Append( strContent, 0, nWidth );
      }

      _textStorage.Output.Write( _sbCell );
      _sbCell.Length = 0;
    }

    private string Format_MultiLine( string strValue )
    {
      // Each match of LineBreak.Expression is replaced by "|".
      return ( _bRemoveCR ) ? LineBreak.Expression.Replace( strValue, "|" ) : strValue;
    }
  }//end public class ExportProcessorFixedWidth : IExportProcessor

  

}
