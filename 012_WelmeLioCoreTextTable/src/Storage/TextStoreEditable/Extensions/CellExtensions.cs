/*
 * Extension helpers that turn a cell position into display and location text and parse location
 * text back into a cell. MakeLocationText and ParseLocation use the same format, row first and
 * then column after a delimiter, so a location written by one can be read by the other.
 * CleanLocation normalises raw input before parsing, and GetGroupValue converts each captured part
 * into a number. All text is one-based, while cell indices stay zero-based.
 */
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;
using WelmeLio.Core.TextTable.Helper;
using System;
using System.Text;
using System.Text.RegularExpressions;
namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Extensions
{
	public static class CellExtensions
	{ 
    /// <summary>
    /// Clamps each coordinate at zero, so a column of -1 and a row of 3 become column 0, row 3.
    /// </summary>
    public static Cell MakePosition( this ICell cellSource)
    {
			return new Cell( Math.Max( cellSource.Column, 0), Math.Max( cellSource.Row, 0));
    }

    /// <summary>
    /// Adds one to each zero-based index, so column 0, row 4 gives "(1,5)".
    /// </summary>
    public static string MaleDisplayString( this ICell cellSource)
    {
      StringBuilder sbRetVal = new StringBuilder();
      sbRetVal.Append("(");
      sbRetVal.Append( (cellSource.Column + 1));
      sbRetVal.Append(",");
      sbRetVal.Append( (cellSource.Row + 1));
      sbRetVal.Append(")");
      return sbRetVal.ToString();
    }

    /// <summary>
    /// The checks run in a fixed order, so a table head is reported as "All" even if it is also
    /// empty, and a column head wins over a row head.
    /// </summary>
    public static string MakeDescription( this ICell cell)
    {
      if( cell == null)
        return string.Empty;
      if( cell.IsTableHead)
        return "All";
      if( cell.IsEmpty)
        return "Nothing";
      if( cell.IsColumnHead)
      {
        return string.Format("Column: {0}", cell.Column + 1);
      }
      else if( cell.IsRowHead)
      {
        return string.Format("Row: {0}", cell.Row + 1);
      }
      return string.Format("Cell: {0},{1}", cell.Column + 1, cell.Row + 1);
    }

    /// <summary>
    /// Puts the row before the column, the reverse of MakeDescription. A column head gives ",3", a
    /// row head gives "4" and a cell at row index 2, column index 4 gives "3,5".
    /// </summary>
    public static string MakeLocationText( this ICell cell)
    {
      if( cell == null)
        return string.Empty;
      if( cell.IsTableHead)
        return string.Empty;
      if( cell.IsEmpty)
        return string.Empty;
      if( cell.IsColumnHead)
      {
        return string.Format(",{0}", cell.Column + 1);
      }
      else if( cell.IsRowHead)
      {
        return string.Format("{0}", cell.Row + 1);
      }
      return string.Format("{0},{1}", cell.Row + 1, cell.Column + 1);
    }

    public static Cell ParseLocation( string value)
    {
      if( string.IsNullOrEmpty( value))
      {
        return Cell.Empty;
      }
      // Every part of the pattern is optional, so it matches at least an empty string. Input with
      // no usable group falls through to Cell.Empty. The pattern is built again on each call.
      Regex regNumbers = new Regex(@"(?<row>\d+)?([^a-z\d]+)?(?<col>[a-z\d]+)?", RegexOptions.Compiled | RegexOptions.IgnoreCase);
      Match matchName = regNumbers.Match( value);
      if( matchName.Success)
      {
        int? intRow = GetGroupValue( matchName, "row");
        int? intColumn = GetGroupValue( matchName, "col");
        if( intRow.HasValue && intColumn.HasValue)
        {
          // Subtracts one to return to zero-based indices, with the column passed first. For
          // example "3,5" gives row 3 and column 5, which becomes new Cell(4, 2).
          return new Cell( intColumn.Value - 1, intRow.Value - 1);
        }
        else if( intRow.HasValue)
        {
          return Cell.RowCell( intRow.Value - 1);
        }
        else if( intColumn.HasValue)
        {
          return Cell.ColumnCell( intColumn.Value - 1);
        }
      }
      return Cell.Empty;
    }
    
    /// <summary>
    /// Uppercases the input and keeps only digits and the letters A to Z. Punctuation or whitespace
    /// becomes a comma. Any other character is dropped.
    /// </summary>
    public static string CleanLocation( string value)
    {
      if( string.IsNullOrEmpty( value))
      {
        return string.Empty;
      }
      StringBuilder sbRetVal = new StringBuilder();
      char cValue;
      bool bLastWasDelimiter = false;
      for( int i = 0; i < value.Length; i++)
      {
        cValue = Char.ToUpper( value[i]);
        if( Char.IsDigit( cValue) || (cValue >= 'A' && cValue <= 'Z'))
        {
          sbRetVal.Append( cValue);
        }
        else if( Char.IsPunctuation( cValue) || Char.IsWhiteSpace( cValue))
        {
          // The flag is never cleared, so at most one comma is written. "3; 5" becomes "3,5".
          if( !bLastWasDelimiter)
          {
            sbRetVal.Append( ",");
            bLastWasDelimiter = true;
          }
        }
      }
      return sbRetVal.ToString();
    }

    /// <summary>
    /// Returns null when the group did not capture anything.
    /// </summary>
    private static int? GetGroupValue( Match mtcName, string strName)
    {
      Group grpTitle = mtcName.Groups[strName];
      if( grpTitle.Length > 0)
      {
        int intVal;
        if( Int32.TryParse( grpTitle.Value, out intVal))
        {
          return intVal;
        }
        // Tried only when the text is not a plain integer, so letter-style column names reach the
        // helper.
        if( TextAddressHelper.TryColumnLetterToColumnIndex( grpTitle.Value, out intVal))
        {
          return intVal;
        }
      }
      return null;
    }
  }
}
