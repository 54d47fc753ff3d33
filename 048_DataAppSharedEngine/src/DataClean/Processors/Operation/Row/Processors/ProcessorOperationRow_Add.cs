/*
 * Inserts one new empty row right after each selected row.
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
    public class ProcessorOperationRow_Add : ProcessorOperationRow_Base
    {
        public ProcessorOperationRow_Add(Guid ruleID) : base(ruleID)
        {
        }

        public override void ProcessTable(ProcessorContextDirect processorContext, RecordTable table, Func<RecordRow, bool> isSelected, ChangeMonitorTrack changes)
        {
            // Rows.Count is read on each pass, because it grows as rows are added.
            for (int index = 0; index < table.Rows.Count; index++)
            {
                if (!isSelected(table.Rows[index]))
                    continue;
                RecordRow row = table.CreateRow();
                // The pre-increment puts the new row after the selected one and steps past it, so
                // the new row is never tested. Rows A (selected) and B become A, new row, B.
                table.Rows.Insert(++index, row);
                changes?.AddRowChange(row.ID, RuleID);
            }
        }
    }
}
