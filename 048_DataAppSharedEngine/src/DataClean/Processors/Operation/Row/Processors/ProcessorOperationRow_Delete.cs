/*
 * Removes every row that isSelected picks and records nothing in changes.
 */
using System;
using System.Linq;
using DataApp.Shared.Engine.DataClean.Monitor;
using DataApp.Shared.Engine.DataClean.Processors.Operation.Row.Shared;
using DataApp.Shared.Engine.DataCleanContext;
using WelmeLio.Core.TextTable.Implementation.TableRecord;
using WelmeLio.Core.TextTable.Storage.Shared.Storage;

namespace DataApp.Shared.Engine.DataClean.Processors.Operation.Row.Processors
{
    public class ProcessorOperationRow_Delete : ProcessorOperationRow_Base
    {
        public ProcessorOperationRow_Delete(Guid ruleID) : base(ruleID)
        {
        }

        public override void ProcessTable(ProcessorContextDirect processorContext, RecordTable table, Func<RecordRow, bool> isSelected, ChangeMonitorTrack changes)
        {
            // The selected rows are gathered into a list first, so the table's row collection is
            // not changed while it is being enumerated.
            foreach (RecordRow row in table.Rows.Cast<RecordRow>().Where(isSelected).ToList())
                table.Rows.Remove(row);
        }
    }
}
