/*
 * Joins the values of the chosen columns into one column, placed where the first chosen column
 * found in the source stood; the other chosen columns are dropped. Names not found in the source
 * are ignored. The merged values follow the order of the chosen names, not the source's column
 * order. Process returns a single table under an empty name part, so the base writes it to the
 * output file itself.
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
    /// <summary>
    /// The merged column takes the place of the first merged column; the other merged columns are
    /// left out.
    /// </summary>
    public class OperationExecutor_MergeColumn : OperationExecutor_Base
    {
        private readonly List<string> _mergeNames;
        private readonly string _mergedName;
        private readonly string _separator;

        public OperationExecutor_MergeColumn(OperationDefinition_MergeColumn operation, Func<string, DataProfile> resolveProfile)
            : base(operation, resolveProfile)
        {
            _mergeNames = operation.ColumnsMerge.Select(c => c.Name).ToList();
            _mergedName = operation.MergedName;
            _separator = operation.Separator;
        }

        protected override IList<KeyValuePair<string, RecordTable>> Process(RecordTable source, DataCleanTracker tracker, IMonitor monitor)
        {
            // Take source columns A, B, C and merge names C, A. The output columns are B, then the
            // merged column where C was, each value being C's value, the separator, then A's
            // value. If no name is found, every column is kept as it is.
            var merged = _mergeNames.Select(name => source.Columns[name]).Where(c => c != null).ToList();
            var kept = Enumerable.Range(0, source.Columns.Count).Select(i => source.Columns[i])
                .Where(c => c == merged.FirstOrDefault() || !merged.Contains(c)).ToList();

            RecordTable table = new RecordTable();
            foreach (var column in kept)
                table.Columns.Add(column == merged.FirstOrDefault() ? _mergedName : column.Name);

            for (int intRow = 0; intRow < source.Rows.Count && !tracker.CancelRequested; intRow++)
            {
                RecordRow row = source.Rows[intRow];
                AddRow(table, kept.Select(c => c == merged.FirstOrDefault()
                    ? string.Join(_separator, merged.Select(m => row[m]))
                    : row[c]).ToList());
                tracker.SetRowCount(intRow + 1);
                monitor.UpdateProgress(intRow + 1);
            }
            return new List<KeyValuePair<string, RecordTable>> { new KeyValuePair<string, RecordTable>(string.Empty, table) };
        }
    }
}
