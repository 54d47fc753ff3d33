/*
 * Splits the value of the first selected column into new columns inserted right after it, in the
 * order listed. The source column is kept as it is.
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
    public class ProcessorOperationColumn_Split : ProcessorOperationColumn_Base
    {
        private readonly string _separator;
        private readonly List<SplitColumn> _splitColumns;

        public ProcessorOperationColumn_Split(Guid ruleID, string separator, IEnumerable<SplitColumn> splitColumns) : base(ruleID)
        {
            // An empty or null separator falls back to a comma.
            _separator = string.IsNullOrEmpty(separator) ? "," : separator;
            _splitColumns = splitColumns.ToList();
        }

        /// <summary>
        /// The last new column takes the rest of the value.
        /// </summary>
        public override void ProcessTable(ProcessorContextDirect processorContext, RecordTable table, List<DataColumn> columns, ChangeMonitorTrack changes)
        {
            // Only the first selected column is split; any other selected columns are ignored.
            if (columns.Count == 0 || _splitColumns.Count == 0)
                return;
            DataColumn source = columns[0];
            int position = table.Columns.IndexOf(source) + 1;
            List<DataColumn> targets = _splitColumns.Select(split => table.Columns.Insert(position++, split.Name)).ToList();
            foreach (RecordRow row in table.Rows)
            {
                // The split count equals the number of new columns, so the last part holds the
                // rest. "a,b,c,d" split into two columns gives "a" and "b,c,d". A null source
                // value splits as the empty string.
                string[] parts = (row[source] ?? string.Empty).Split(new[] { _separator }, targets.Count, StringSplitOptions.None);
                for (int index = 0; index < targets.Count; index++)
                {
                    // A value with fewer parts than columns leaves the remaining columns empty.
                    // Every cell of every new column is recorded.
                    row[targets[index]] = index < parts.Length ? parts[index] : string.Empty;
                    changes?.AddCellChange(targets[index].Name, row.ID, RuleID);
                }
            }
            foreach (DataColumn target in targets)
                changes?.AddColumnChange(target.Name, RuleID);
        }
    }
}
