/*
 * Common base of row selectors: for one row and the current context, it decides whether that row
 * is selected.
 */
using DataApp.Shared.Engine.DataCleanContext;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;

namespace DataApp.Shared.Engine.DataClean.Processors.Selection.Row.Shared
{
    public abstract class ProcessorSelectionRow_Base
    {
        public abstract bool IsRowMatch(ProcessorContextDirect processorContext, ITextRow row);
    }
}
