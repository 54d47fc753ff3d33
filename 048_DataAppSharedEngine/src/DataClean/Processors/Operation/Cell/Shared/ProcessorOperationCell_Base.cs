using DataApp.Shared.Engine.DataCleanContext;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;

namespace DataApp.Shared.Engine.DataClean.Processors.Operation.Cell.Shared
{
    public abstract class ProcessorOperationCell_Base
    {
        /// <summary>
        /// Returns the new value of the cell.
        /// </summary>
        public abstract string ProcessValue(ProcessorContextDirect processorContext, IColumnEx column, ITextRow row, string value);
    }
}
