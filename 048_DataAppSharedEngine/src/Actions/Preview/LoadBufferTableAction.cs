using DataApp.Shared.Engine.Exchange.Source.Interface;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.TextTable.Implementation.TableRecord;

namespace DataApp.Shared.Engine.Actions.Preview
{
    public class LoadBufferTableParams
    {
        public ISourceDescriptor Source { get; set; }

        public int RowCount { get; set; }
    }

    public class LoadBufferTableResult
    {
        public RecordTable Result { get; set; }
    }

    /// <summary>
    /// Reads a source into a table, keeping its first RowCount rows.
    /// </summary>
    public class LoadBufferTableAction : IAsynAction<LoadBufferTableParams, LoadBufferTableResult>
    {
        public void Initialise(Monitor<LoadBufferTableParams, LoadBufferTableResult> monitor)
        {
            monitor.SetMessageTemplate("Loading source");
        }

        public void Execute(Monitor<LoadBufferTableParams, LoadBufferTableResult> monitor)
        {
            RecordTable table = monitor.Parameter.Source.ReadTable();
            while (table.Rows.Count > monitor.Parameter.RowCount)
            {
                table.Rows.RemoveAt(table.Rows.Count - 1);
            }
            monitor.Result = new LoadBufferTableResult { Result = table };
        }

        public void Abandon()
        {
        }
    }
}
