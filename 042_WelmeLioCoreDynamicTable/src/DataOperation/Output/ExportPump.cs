/*
 * Runs an export as a background task by driving an IExportProcessor over an ICellSource. It opens
 * the output, writes the headers if asked, then writes the rows up to the row limit, and finally
 * closes the output with success set to true. Each cell is written inside its own try block, so a
 * failure is turned into a CellError call for that cell alone. Progress is reported after each
 * row, and the loop stops early once the monitor is no longer executing.
 */
using System;
using WelmeLio.Core.Architecture.Threading.Background;
using WelmeLio.Core.DynamicTable.DataOperation.Interfaces;
using WelmeLio.Core.DynamicTable.Interfaces;
using WelmeLio.Core.DynamicTable.ReportSource;

namespace WelmeLio.Core.DynamicTable.DataOperation.Output
{
  public class ExportPump : IBackgroundTask
  {
    private readonly ICellSource _dsSource;
    private readonly IExportProcessor _exportProcessor;
    
    /// <summary>
    /// Zero or any negative value means no limit.
    /// </summary>
    private int _intMaximumRows = -1;
    private bool _bIncludeHeaders = true;

    public ExportPump( ICellSource dsSource, IExportProcessor exportProcessor )
    {
      _dsSource = dsSource;
      _exportProcessor = exportProcessor;
    }

    public IExportProcessor Processor
    {
      get { return ( _exportProcessor ); }
    }

    public int MaximumRows
    {
      get { return ( _intMaximumRows ); }
      set { _intMaximumRows = value; }
    }

    public bool IncludeHeaders
    {
      get { return ( _bIncludeHeaders ); }
      set { _bIncludeHeaders = value; }
    }

    protected ICellSource Source
    {
      get { return ( _dsSource ); }
    }

    protected IReportSource ReportSource
    {
      get { return ( _dsSource as IReportSource ); }
    }

    public void ExecuteTask( IMonitor monProgress )
    {
      // With MaximumRows 100 and 40 rows, 40 are written; with MaximumRows 0, all rows are
      // written.
      int intRowsToOutput =
        ( _intMaximumRows <= 0 )
        ? Source.Rows.Count
        : Math.Min( _intMaximumRows, Source.Rows.Count );
      
      _exportProcessor.OutputOpen( _dsSource );

      // Decides whether header calls happen at all; the processor may also have its own header
      // setting.
      if( _bIncludeHeaders )
      {
        _exportProcessor.ColumnsOpen( );
        for( int x = 0; x < Source.Columns.Count; x++ )
        {
          _exportProcessor.ColumnOutput( x, Source.Columns[ x ] );
        }
        _exportProcessor.ColumnsClose( );
      }

      monProgress.SetMessageTemplate( "Writing row <%TaskPosition%> of <%TaskSize%>" );
      monProgress.Initialise( intRowsToOutput );

      int nStop = intRowsToOutput;
      for( int nRow = 0; ( nRow < nStop ) && monProgress.IsExecuting( ); nRow++ )
      {
        _exportProcessor.RowOpen( nRow );
        for( int x = 0; x < Source.Columns.Count; x++ )
        {
          // Only exceptions from reading or writing a single cell are caught here; failures in
          // OutputOpen, RowOpen or RowClose end the task.
          try
          {
            _exportProcessor.CellOutput( nRow, x, Source.Columns[ x ], Source[ nRow, x ] );
          }
          catch( Exception expError )
          {
            _exportProcessor.CellError( nRow, x, Source.Columns[ x ], expError );
          }
        }
        _exportProcessor.RowClose( nRow );
        // Reports the number of rows finished so far, which is one more than the zero-based index.
        monProgress.UpdateProgress( nRow + 1 );
      }
      _exportProcessor.OutputClose( _dsSource, true );
    }//public void ExecuteTask( IMonitor monProgress )
  }
}
