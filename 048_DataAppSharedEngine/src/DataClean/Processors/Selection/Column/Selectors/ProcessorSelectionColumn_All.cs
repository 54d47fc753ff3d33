/*
 * Column selector that matches every column it is given; only a null column is rejected, and the
 * context is never read.
 */
using DataApp.Shared.Engine.DataClean.Processors.Selection.Column.Shared;
using DataApp.Shared.Engine.DataCleanContext;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;

namespace DataApp.Shared.Engine.DataClean.Processors.Selection.Column.Selectors
{
    public class ProcessorSelectionColumn_All : ProcessorSelectionColumn_Base
    {
        public override bool IsColumnMatch(ProcessorContextDirect processorContext, IDataColumn column) => column != null;
    }
}
