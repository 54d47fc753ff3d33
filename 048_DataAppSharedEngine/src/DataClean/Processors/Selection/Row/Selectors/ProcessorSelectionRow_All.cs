/*
 * Row selector that matches every row it is given; only a null row is rejected, and the context is
 * never read.
 */
using DataApp.Shared.Engine.DataClean.Processors.Selection.Row.Shared;
using DataApp.Shared.Engine.DataCleanContext;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;

namespace DataApp.Shared.Engine.DataClean.Processors.Selection.Row.Selectors
{
    public class ProcessorSelectionRow_All : ProcessorSelectionRow_Base
    {
        public override bool IsRowMatch(ProcessorContextDirect processorContext, ITextRow row) => row != null;
    }
}
