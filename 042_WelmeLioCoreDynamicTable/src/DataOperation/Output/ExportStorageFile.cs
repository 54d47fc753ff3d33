/*
 * Writes export text to a temporary file beside the target and, on a successful close, replaces
 * the target with it. Text is written in the given encoding, or UTF-8 when none is given, and a
 * non-empty header string becomes the first line. OutputOpen must come before any write, and
 * OutputClose performs the swap.
 */
using System;
using System.IO;
using System.Text;
using WelmeLio.Core.DynamicTable.DataOperation.Interfaces;
using WelmeLio.Core.DynamicTable.Interfaces;

namespace WelmeLio.Core.DynamicTable.DataOperation.Output
{
  public class ExportStorageFile : IExportTextStorage
  {
    private StreamWriter _twOut;
    private readonly string _strFileName;
    private readonly Encoding _encText;
    
    private string _strTempFileName;
    private readonly string _encodingHeader = string.Empty;

    public ExportStorageFile( string strFileName, Encoding encText, string encodingHeader )
    {
      _strFileName = strFileName;
      _encText = ( encText == null ) ? Encoding.UTF8 : encText;
      _encodingHeader = encodingHeader;
    }

    public string FileName
    {
      get { return ( _strFileName ); }
    }

    public TextWriter Output
    {
      get { return ( _twOut ); }
    }

    public virtual void OutputOpen( ICellSource cellSource )
    {
      _strTempFileName = MakeTempFileName( );
      _twOut = new StreamWriter( _strTempFileName, false, _encText );
      
      // The header is written as a line of its own, ahead of any export text.
      if( !String.IsNullOrEmpty( _encodingHeader ) )
      {
        _twOut.WriteLine( _encodingHeader );
      }
    }
    
    public virtual void OutputClose( ICellSource cellSource, bool bSucessful )
    {
      // Disposing the writer first flushes the data and releases the temporary file before it is
      // moved.
      if( _twOut != null )
      {
        _twOut.Dispose( );
        _twOut = null;
      }

      try
      {
        // The old file is deleted first because File.Move throws when the destination exists.
        if( bSucessful )
        {
          if( File.Exists( _strFileName ) )
          {
            File.Delete( _strFileName );
          }
          File.Move( _strTempFileName, _strFileName );
        }
      }
      catch( Exception )
      {
        // A failure in the swap is rethrown. The finally block removes the temporary file only
        // while the old file is still there; once that is gone the temporary file is the only copy.
        bSucessful = !File.Exists( _strFileName );
        throw;
      }
      finally
      {
        if( !bSucessful )
        {
          try
          {
            // Errors while deleting are swallowed so that they do not replace the exception being
            // rethrown.
            File.Delete( _strTempFileName );
          }
          catch( Exception )
          {
          }
        }
      }
    }
    
    /// <summary>
    /// Adds a three-digit counter to the target name, so "out.csv" tries "out.csv.001",
    /// "out.csv.002" and so on, skipping names that exist. Once the counter passes 1000 the loop
    /// stops and "out.csv.1001" is returned whether or not it exists.
    /// </summary>
    private string MakeTempFileName( )
    {
      string strTemp;

      int x = 0;
      do
      {
        x++;
        strTemp = string.Format( "{0}.{1:000}", _strFileName, x );
      }
      while( ( File.Exists( strTemp ) ) && ( x <= 1000 ) );

      return ( strTemp );
    }
  }//public class ExportStorageFile : IExportTextStorage
}
