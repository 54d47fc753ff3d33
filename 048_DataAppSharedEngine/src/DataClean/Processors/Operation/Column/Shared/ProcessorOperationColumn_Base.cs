using System;
using System.Collections.Generic;
using DataApp.Shared.Engine.DataClean.Monitor;
using DataApp.Shared.Engine.DataCleanContext;
using WelmeLio.Core.TextTable.Implementation.TableRecord;
using WelmeLio.Core.TextTable.Storage.Shared.Storage;

namespace DataApp.Shared.Engine.DataClean.Processors.Operation.Column.Shared
{
    public abstract class ProcessorOperationColumn_Base
    {
        protected ProcessorOperationColumn_Base(Guid ruleID)
        {
            RuleID = ruleID;
        }

        public Guid RuleID { get; }

        /// <summary>
        /// Works on the selected columns of the table (in table order); changes is null when not
        /// recorded.
        /// </summary>
        public abstract void ProcessTable(ProcessorContextDirect processorContext, RecordTable table, List<DataColumn> columns, ChangeMonitorTrack changes);
    }
}
