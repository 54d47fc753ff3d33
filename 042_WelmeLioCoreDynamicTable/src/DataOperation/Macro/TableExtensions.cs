/*
 * Loads a delimited text file into a new Table. The file's encoding is detected first, with UTF-8
 * as the fallback. A CSVReader then reads the file with the given delimiters and header setting,
 * and ImportFile copies its content into the table. The CSV overloads use the CSV delimiter set,
 * and the one-argument form assumes a header line.
 */
using System;
using WelmeLio.Core.DynamicTable.DataOperation.Input;
using WelmeLio.Core.DynamicTable.ReportSource;
using WelmeLio.Core.Text.TextFile;
using WelmeLio.Core.TextTable.Shared;

namespace WelmeLio.Core.DynamicTable.DataOperation.Macro
{
  public static class TableExtensions
  {
    public static Table LoadCSVFile( string strFileName )
    {
      return ( LoadSeparatedFile( strFileName, DelimeterSet.CreateCSV( ), true ) );
    }

    public static Table LoadCSVFile( string strFileName, bool bHasHeader )
    {
      return ( LoadSeparatedFile( strFileName, DelimeterSet.CreateCSV( ), bHasHeader ) );
    }

    public static Table LoadSeparatedFile( string strFileName, DelimeterSet tokenSet, bool bHasHeader )
    {
      Table tblData = null;
      try
      {
        TextFileEncoding.EncodingSupported fileFormat =
          TextFileEncoding.DetectFileEncoding( strFileName, TextFileEncoding.EncodingSupported.UTF8 );

        using( CSVReader readerCSV = new CSVReader(
          strFileName,
          TextFileEncoding.CreateEncoding( fileFormat, true ),
          tokenSet,
          bHasHeader
          ) )
        {
          tblData = new Table( );
          // The template makes each column that the import creates a Text column.
          ImportFile importData = new ImportFile( readerCSV )
          {
            NewColumnTemplate = Column.CreateTemplate( "Template", Column.StorageType.Text )
          };
          importData.LoadInline( tblData );
        }
      }
      catch( Exception )
      {
        // A table that was only partly filled is disposed before the exception is rethrown, so the
        // caller gets either a full table or the exception.
        if( tblData != null )
        {
          tblData.Dispose( );
          tblData = null;
        }
        throw;
      }
      return ( tblData );
    }
  }
}
