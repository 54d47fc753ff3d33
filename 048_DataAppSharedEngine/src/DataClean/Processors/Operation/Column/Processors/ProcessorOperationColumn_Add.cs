/*
 * Inserts new columns that hold a fixed value in every row. They are placed together, in the order
 * listed, right after the last selected column, or at the end of the table when no column is
 * selected.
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
    public class ProcessorOperationColumn_Add : ProcessorOperationColumn_Base
    {
        private readonly List<AddColumn> _addColumns;

        public ProcessorOperationColumn_Add(Guid ruleID, IEnumerable<AddColumn> addColumns) : base(ruleID)
        {
            _addColumns = addColumns.ToList();
        }

        public override void ProcessTable(ProcessorContextDirect processorContext, RecordTable table, List<DataColumn> columns, ChangeMonitorTrack changes)
        {
            // Relies on the selected columns being in table order. Example: selected columns at
            // indexes 1 and 3 give position 4, so two new columns land at 4 and 5.
            int position = columns.Count > 0 ? table.Columns.IndexOf(columns[columns.Count - 1]) + 1 : table.Columns.Count;
            foreach (AddColumn addColumn in _addColumns)
            {
                DataColumn column = table.Columns.Insert(position++, addColumn.Name);
                foreach (RecordRow row in table.Rows)
                    row[column] = addColumn.Value;
                changes?.AddColumnChange(column.Name, RuleID);
            }
        }
    }
}
