/*
 * File storage for CSV exports that also keeps a companion columns file after a successful close.
 * The companion file is deleted when all columns are standard; otherwise the column definitions
 * are saved into it. Opening and writing are left to the base class.
 */
using System.Text;
using WelmeLio.Core.DynamicTable.Interfaces;
using WelmeLio.Core.DynamicTable.ReportSource;

namespace WelmeLio.Core.DynamicTable.DataOperation.Output
{
  public class ExportStorageFileCSV : ExportStorageFile
  {
    public ExportStorageFileCSV( string strFileName, Encoding encText, string encodingHeader )
      : base( strFileName, encText, encodingHeader )
    {
    }

    public override void OutputOpen( ICellSource cellSource )
    {
      base.OutputOpen( cellSource );
    }

    public override void OutputClose( ICellSource cellSource, bool bSucessful )
    {
      // The base close runs first, so the data file is already in place before the columns file is
      // handled.
      base.OutputClose( cellSource, bSucessful );

      if( bSucessful )
      {
        CheckColumnsFile( FileName, cellSource );
      }
    }
    
    private void CheckColumnsFile( string strFileName, ICellSource cellSource )
    {
      // The columns file name is derived from the data file name, so the two files stay paired.
      string strColFile = ColumnCollection.MakeColumnsFileName( strFileName );
      if( ColumnCollection.AreAllColumnsStandard( cellSource.Columns ) )
      {
        System.IO.File.Delete( strColFile );
      }
      else
      {
        ColumnCollection.SaveColumns( strColFile, cellSource.Columns );
      }
    }
  }
}
