using System.Collections.Generic;
using DataApp.Shared.Engine.DataClean;
using WelmeLio.Core.Text.RuleEngine.RuleProcessors;
using WelmeLio.Core.TextTable.Implementation.TableRecord;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;

namespace DataApp.Shared.Engine.DataCleanContext
{
    /// <summary>
    /// Context handed to the clean processors of one table; Index is the row being processed.
    /// ViewSource is the table worked on, Store keeps what processors work out once per table,
    /// HeaderRow holds the column names while the header is processed.
    /// </summary>
    public class ProcessorContextDirect : ProcessorContext
    {
        private readonly Dictionary<object, object> _store = new Dictionary<object, object>();

        public ProcessorContextDirect()
        {
        }

        public ProcessorContextDirect(DataCleanExecutorDirect executor, RecordTable viewSource)
        {
            Executor = executor;
            ViewSource = viewSource;
        }

        public DataCleanExecutorDirect Executor { get; }

        public RecordTable ViewSource { get; set; }

        public Dictionary<object, object> Store => _store;

        public ITextRow HeaderRow { get; set; }
    }
}
