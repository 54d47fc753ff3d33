/*
 * Splits each selected row into several rows on one column's value. The row keeps the first part,
 * and each further part becomes a copy of the row, inserted below it, that holds that part.
 */
using System;
using System.Linq;
using DataApp.Shared.Engine.DataClean.Monitor;
using DataApp.Shared.Engine.DataClean.Processors.Operation.Row.Shared;
using DataApp.Shared.Engine.DataClean.Processors.Selection.Column.Shared;
using DataApp.Shared.Engine.DataCleanContext;
using WelmeLio.Core.TextTable.Implementation.TableRecord;
using WelmeLio.Core.TextTable.Storage.Shared.Storage;

namespace DataApp.Shared.Engine.DataClean.Processors.Operation.Row.Processors
{
    public class ProcessorOperationRow_Split : ProcessorOperationRow_Base
    {
        private readonly ProcessorSelectionColumn_Base _columnSelector;
        private readonly string _separator;

        public ProcessorOperationRow_Split(Guid ruleID, ProcessorSelectionColumn_Base columnSelector, string separator) : base(ruleID)
        {
            _columnSelector = columnSelector;
            _separator = string.IsNullOrEmpty(separator) ? "," : separator;
        }

        public override void ProcessTable(ProcessorContextDirect processorContext, RecordTable table, Func<RecordRow, bool> isSelected, ChangeMonitorTrack changes)
        {
            // The column is the first table column the selector matches. With no selector or no
            // match, nothing changes.
            DataColumn column = _columnSelector == null ? null : table.Columns.Cast<DataColumn>().FirstOrDefault(col => _columnSelector.IsColumnMatch(processorContext, col));
            if (column == null)
                return;
            for (int index = 0; index < table.Rows.Count; index++)
            {
                RecordRow row = table.Rows[index];
                if (!isSelected(row))
                    continue;
                // No count is given, so every separator makes a new part. A value with no
                // separator gives one part, so no row is added, and a null value becomes empty.
                string[] parts = (row[column] ?? string.Empty).Split(new[] { _separator }, StringSplitOptions.None);
                row[column] = parts[0];
                for (int part = 1; part < parts.Length; part++)
                {
                    RecordRow copy = table.CreateRow();
                    // The pre-increment places each copy below the previous one and moves the loop
                    // past it, so copies are not split again. "a;b;c" split on ";" gives rows "a",
                    // "b" and "c".
                    table.Rows.Insert(++index, copy);
                    foreach (DataColumn col in table.Columns)
                        copy[col] = row[col];
                    copy[column] = parts[part];
                    changes?.AddRowChange(copy.ID, RuleID);
                }
                // The original row is recorded only when it was actually split.
                if (parts.Length > 1)
                    changes?.AddRowChange(row.ID, RuleID);
            }
        }
    }
}
