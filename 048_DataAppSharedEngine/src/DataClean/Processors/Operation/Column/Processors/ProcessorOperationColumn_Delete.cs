/*
 * Removes every selected column, with all its values, from the table and records nothing in
 * changes, so a preview has no mark for the removal.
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
    public class ProcessorOperationColumn_Delete : ProcessorOperationColumn_Base
    {
        /// <summary>
        /// The rule ID goes to the base class, but no change is ever recorded with it here.
        /// </summary>
        public ProcessorOperationColumn_Delete(Guid ruleID) : base(ruleID)
        {
        }

        public override void ProcessTable(ProcessorContextDirect processorContext, RecordTable table, List<DataColumn> columns, ChangeMonitorTrack changes)
        {
            foreach (DataColumn column in columns)
                table.Columns.Remove(column);
        }
    }
}
