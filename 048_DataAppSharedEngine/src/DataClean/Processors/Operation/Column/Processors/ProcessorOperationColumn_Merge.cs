/*
 * Joins the values of the selected columns into the first of them, then removes the others.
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
    public class ProcessorOperationColumn_Merge : ProcessorOperationColumn_Base
    {
        private readonly string _separator;

        public ProcessorOperationColumn_Merge(Guid ruleID, string separator) : base(ruleID)
        {
            _separator = separator ?? string.Empty;
        }

        public override void ProcessTable(ProcessorContextDirect processorContext, RecordTable table, List<DataColumn> columns, ChangeMonitorTrack changes)
        {
            // With fewer than two columns there is nothing to merge, and the table is left
            // unchanged.
            if (columns.Count < 2)
                return;
            DataColumn target = columns[0];
            foreach (RecordRow row in table.Rows)
            {
                // Empty and null values are skipped, so no doubled separators appear. "Ann", ""
                // and "Lee" with separator " " give "Ann Lee".
                row[target] = string.Join(_separator, columns.Select(column => row[column]).Where(value => !string.IsNullOrEmpty(value)));
                changes?.AddCellChange(target.Name, row.ID, RuleID);
            }
            // The other columns are removed only after every row is written, because the loop
            // above reads their values.
            foreach (DataColumn column in columns.Skip(1))
                table.Columns.Remove(column);
            changes?.AddColumnChange(target.Name, RuleID);
        }
    }
}
