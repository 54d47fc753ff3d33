using DataApp.Shared.Engine.DataClean.Processors.Selection.Row.Shared;
using DataApp.Shared.Engine.DataCleanContext;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;

namespace DataApp.Shared.Engine.DataClean.Processors.Selection.Row.Selectors
{
    /// <summary>
    /// Selects the header: the row of column names that the context holds while the header is
    /// processed, never a data row.
    /// </summary>
    public class ProcessorSelectionRow_Header : ProcessorSelectionRow_Base
    {
        public override bool IsRowMatch(ProcessorContextDirect processorContext, ITextRow row) => row != null && ReferenceEquals(row, processorContext?.HeaderRow);
    }
}
