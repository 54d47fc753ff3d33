/*
 * Writes the source table without any row whose key repeats a key seen earlier, so the first row
 * of each key is kept. Keys read from an optional compare file count as already seen before the
 * source is read, so source rows matching them are dropped too. The key column names and the
 * compare file's name and delimiters are copied when the executor is made. Process returns one
 * table under an empty name part, which the base writes to the output file itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DataApp.Shared.Engine.DataClean;
using DataApp.Shared.Engine.FormatList;
using DataTools.Engine.Macro;
using DataTools.Engine.Operation.Definition;
using DataTools.Engine.Operation.Definition.Shared;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.TextTable.Implementation.TableRecord;
using WelmeLio.Core.TextTable.Storage.Shared.Storage;

namespace DataTools.Engine.Operation.Execution
{
    public class OperationExecutor_DeduplicateRow : OperationExecutor_Base
    {
        private readonly string _fileNameCompare;
        private readonly TextFileDelimeters _delimitersCompare;
        private readonly List<string> _keyNames;

        public OperationExecutor_DeduplicateRow(OperationDefinition_DeduplicateRow operation, Func<string, DataProfile> resolveProfile)
            : base(operation, resolveProfile)
        {
            _fileNameCompare = operation.FileNameCompare;
            _delimitersCompare = (TextFileDelimeters)operation.DelimitersCompare.Clone();
            _keyNames = operation.ColumnsKey.Select(c => c.Name).ToList();
        }

        protected override IList<KeyValuePair<string, RecordTable>> Process(RecordTable source, DataCleanTracker tracker, IMonitor monitor)
        {
            // Comparison is ordinal, so keys that differ only in case are distinct: "a" and "A"
            // are both kept.
            var seen = new HashSet<string>(StringComparer.Ordinal);

            // Keys of the compare file count as already seen, so its rows are removed from the source.
            if (!string.IsNullOrEmpty(_fileNameCompare) && File.Exists(_fileNameCompare))
            {
                RecordTable compare = DelimeterHelper.CreateSourceDescriptor(_delimitersCompare,
                    Path.GetDirectoryName(_fileNameCompare), Path.GetFileName(_fileNameCompare), ResolveProfile).ReadTable();
                foreach (RecordRow row in compare.Rows)
                    seen.Add(MakeKey(compare, _keyNames, row));
            }

            RecordTable table = new RecordTable(source.Columns);
            // A cancel stops the loop early, and the base then returns without writing anything.
            for (int intRow = 0; intRow < source.Rows.Count && !tracker.CancelRequested; intRow++)
            {
                RecordRow row = source.Rows[intRow];
                // HashSet.Add returns false for a key already present, so only the first row per
                // key is added. For example, keys A, B, A keep rows 1 and 2.
                if (seen.Add(MakeKey(source, _keyNames, row)))
                    AddRow(table, row.GetValues());
                tracker.SetRowCount(intRow + 1);
                monitor.UpdateProgress(intRow + 1);
            }
            return new List<KeyValuePair<string, RecordTable>> { new KeyValuePair<string, RecordTable>(string.Empty, table) };
        }

        /// <summary>
        /// The key column values joined by a character that does not occur in text cells.
        /// </summary>
        private static string MakeKey(RecordTable table, IList<string> keyNames, RecordRow row)
        {
            // A key column missing from a table adds an empty value. If no key column is found at
            // all, every row gives the same key and only the first row survives.
            return string.Join("\u001F", keyNames.Select(name => table.Columns[name] is DataColumn column ? row[column] : string.Empty));
        }
    }
}
