/*
 * Copies each selected column into a new column named after it plus " Copy", inserted right after
 * its source, with every row's value copied over.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataApp.Shared.Engine.DataClean.Monitor;
using DataApp.Shared.Engine.DataClean.Processors.Operation.Column.Shared;
using DataApp.Shared.Engine.DataClean.Rules.Operation.Column.Shared;
using DataApp.Shared.Engine.DataCleanContext;
using WelmeLio.Core.TextTable.Implementation.TableRecord;
using WelmeLio.Core.TextTable.Storage.Shared.Storage;

namespace DataApp.Shared.Engine.DataClean.Processors.Operation.Column.Processors
{
    public class ProcessorOperationColumn_Copy : ProcessorOperationColumn_Base
    {
        public ProcessorOperationColumn_Copy(Guid ruleID) : base(ruleID)
        {
        }

        public override void ProcessTable(ProcessorContextDirect processorContext, RecordTable table, List<DataColumn> columns, ChangeMonitorTrack changes)
        {
            foreach (DataColumn source in columns)
            {
                // The source index is read again on each pass, because copies inserted earlier
                // shift the columns after them.
                DataColumn copy = table.Columns.Insert(table.Columns.IndexOf(source) + 1, source.Name + " Copy");
                foreach (RecordRow row in table.Rows)
                    row[copy] = row[source];
                // Only the new column is recorded, not its cells.
                changes?.AddColumnChange(copy.Name, RuleID);
            }
        }
    }
}
