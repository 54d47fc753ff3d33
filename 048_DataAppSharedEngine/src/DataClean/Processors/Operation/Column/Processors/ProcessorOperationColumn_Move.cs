/*
 * Moves the selected columns, in order, to consecutive positions starting at a set index.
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
    public class ProcessorOperationColumn_Move : ProcessorOperationColumn_Base
    {
        private readonly int _position;

        public ProcessorOperationColumn_Move(Guid ruleID, int position) : base(ruleID)
        {
            _position = position;
        }

        public override void ProcessTable(ProcessorContextDirect processorContext, RecordTable table, List<DataColumn> columns, ChangeMonitorTrack changes)
        {
            // The start is clamped to a valid index. With 5 columns, a position of 10 becomes 4,
            // and -2 becomes 0.
            int position = Math.Max(0, Math.Min(_position, table.Columns.Count - 1));
            foreach (DataColumn column in columns)
            {
                // Each later column's target is clamped again, so a run that would pass the last
                // index keeps being sent to the last index.
                table.Columns.MoveTo(column, Math.Min(position++, table.Columns.Count - 1));
                changes?.AddColumnChange(column.Name, RuleID);
            }
        }
    }
}
