using System;
using DataApp.Shared.Engine.DataClean.Monitor;
using DataApp.Shared.Engine.DataCleanContext;
using WelmeLio.Core.TextTable.Implementation.TableRecord;

namespace DataApp.Shared.Engine.DataClean.Processors.Operation.Row.Shared
{
    public abstract class ProcessorOperationRow_Base
    {
        protected ProcessorOperationRow_Base(Guid ruleID)
        {
            RuleID = ruleID;
        }

        public Guid RuleID { get; }

        /// <summary>
        /// Works on the rows isSelected picks; changes is null when not recorded.
        /// </summary>
        public abstract void ProcessTable(ProcessorContextDirect processorContext, RecordTable table, Func<RecordRow, bool> isSelected, ChangeMonitorTrack changes);
    }
}
