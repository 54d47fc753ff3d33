/*
 * Common base of column selectors: for one column and the current context, it answers whether that
 * column is selected.
 */
using DataApp.Shared.Engine.DataCleanContext;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;

namespace DataApp.Shared.Engine.DataClean.Processors.Selection.Column.Shared
{
    public abstract class ProcessorSelectionColumn_Base
    {
        public abstract bool IsColumnMatch(ProcessorContextDirect processorContext, IDataColumn column);
    }
}
