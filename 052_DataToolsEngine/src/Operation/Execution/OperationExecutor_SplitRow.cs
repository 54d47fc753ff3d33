/*
 * Splits the source rows into parts chosen by a clone of the definition's split shape and writes
 * each part to its own file. The base appends the part's key to the output name to form that
 * file's name. Each part's table holds only the chosen output columns that exist in the source, in
 * the chosen order. A part with an empty key goes to the output file itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataApp.Shared.Engine.DataClean;
using DataApp.Shared.Engine.FormatList;
using DataTools.Engine.Operation.Definition;
using DataTools.Engine.Operation.Definition.RowSplit;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.TextTable.Implementation.TableRecord;

namespace DataTools.Engine.Operation.Execution
{
    /// <summary>
    /// One output file per part of the split shape, holding the output columns only.
    /// </summary>
    public class OperationExecutor_SplitRow : OperationExecutor_Base
    {
        private readonly List<string> _outputNames;
        private readonly SplitShape_Base _splitShape;

        public OperationExecutor_SplitRow(OperationDefinition_SplitRow operation, Func<string, DataProfile> resolveProfile)
            : base(operation, resolveProfile)
        {
            _outputNames = operation.ColumnsOutput.Select(c => c.Name).ToList();
            _splitShape = (SplitShape_Base)operation.SplitShape.Clone();
        }

        protected override IList<KeyValuePair<string, RecordTable>> Process(RecordTable source, DataCleanTracker tracker, IMonitor monitor)
        {
            var columns = _outputNames.Select(name => source.Columns[name]).Where(c => c != null).ToList();
            var outputs = new List<KeyValuePair<string, RecordTable>>();
            // The count runs across all parts, so the tracker's row count and the progress cover
            // the whole split rather than restarting for each part.
            int intDone = 0;

            foreach (var part in _splitShape.Split(source))
            {
                RecordTable table = new RecordTable();
                foreach (var column in columns)
                    table.Columns.Add(column.Name);

                foreach (RecordRow row in part.Value)
                {
                    // On cancel, the parts finished so far are returned without the one in
                    // progress, and the base then writes none of them.
                    if (tracker.CancelRequested)
                        return outputs;
                    AddRow(table, columns.Select(c => row[c]).ToList());
                    tracker.SetRowCount(++intDone);
                    monitor.UpdateProgress(intDone);
                }
                outputs.Add(new KeyValuePair<string, RecordTable>(part.Key, table));
            }
            return outputs;
        }
    }
}
