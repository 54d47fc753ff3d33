/*
 * Renames the selected columns. A single column takes the new name; several columns take the name
 * plus a number counted from 1 in table order.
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
    public class ProcessorOperationColumn_Update : ProcessorOperationColumn_Base
    {
        private readonly string _newName;

        public ProcessorOperationColumn_Update(Guid ruleID, string newName) : base(ruleID)
        {
            _newName = newName;
        }

        public override void ProcessTable(ProcessorContextDirect processorContext, RecordTable table, List<DataColumn> columns, ChangeMonitorTrack changes)
        {
            // An empty or null new name leaves every column as it is.
            if (string.IsNullOrEmpty(_newName))
                return;
            for (int index = 0; index < columns.Count; index++)
            {
                // Example: the new name "Phone" for three columns gives "Phone 1", "Phone 2" and
                // "Phone 3".
                columns[index].Name = columns.Count == 1 ? _newName : _newName + " " + (index + 1);
                // The new name is recorded, so a preview finds the column under it.
                changes?.AddColumnChange(columns[index].Name, RuleID);
            }
        }
    }
}
