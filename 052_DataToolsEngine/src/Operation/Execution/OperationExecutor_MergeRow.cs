/*
 * Folds each run of RowCount consecutive source rows into one output row, joining each column's
 * values with the separator. A short last run joins whatever rows are left. The output keeps the
 * source columns and goes to the output file itself under an empty name part.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataApp.Shared.Engine.DataClean;
using DataApp.Shared.Engine.FormatList;
using DataTools.Engine.Operation.Definition;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.TextTable.Implementation.TableRecord;

namespace DataTools.Engine.Operation.Execution
{
    public class OperationExecutor_MergeRow : OperationExecutor_Base
    {
        private readonly int _rowCount;
        private readonly string _separator;

        public OperationExecutor_MergeRow(OperationDefinition_MergeRow operation, Func<string, DataProfile> resolveProfile)
            : base(operation, resolveProfile)
        {
            _rowCount = operation.RowCount;
            _separator = operation.Separator;
        }

        protected override IList<KeyValuePair<string, RecordTable>> Process(RecordTable source, DataCleanTracker tracker, IMonitor monitor)
        {
            RecordTable table = new RecordTable(source.Columns);
            // For example, 5 rows with a count of 2 give output rows from source rows (1,2), (3,4)
            // and (5).
            for (int intRow = 0; intRow < source.Rows.Count && !tracker.CancelRequested; intRow += _rowCount)
            {
                var rows = Enumerable.Range(intRow, Math.Min(_rowCount, source.Rows.Count - intRow)).Select(i => source.Rows[i]).ToList();
                AddRow(table, Enumerable.Range(0, source.Columns.Count)
                    .Select(c => string.Join(_separator, rows.Select(r => r[source.Columns[c]]))).ToList());
                // Progress counts source rows consumed, so for the 5-row example above it reads 2,
                // 4, then 5.
                tracker.SetRowCount(intRow + rows.Count);
                monitor.UpdateProgress(intRow + rows.Count);
            }
            return new List<KeyValuePair<string, RecordTable>> { new KeyValuePair<string, RecordTable>(string.Empty, table) };
        }
    }
}
