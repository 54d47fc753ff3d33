using System.Collections.Generic;
using System.Linq;
using WelmeLio.Core.TextTable.Implementation.TableRecord;

namespace DataStream.Engine.Job.Rules.SourceProfile.Shared
{
    /// <summary>
    /// A table of records read as names and values: a column for each name, in the order first
    /// met; a record without a name has an empty cell.
    /// </summary>
    internal static class RecordHelper
    {
        public static RecordTable ToTable(IEnumerable<Dictionary<string, string>> records)
        {
            List<Dictionary<string, string>> recordList = records.ToList();
            RecordTable table = new RecordTable();
            List<string> names = recordList.SelectMany(record => record.Keys).Distinct().ToList();
            foreach (string name in names)
                table.Columns.Add(name);
            foreach (Dictionary<string, string> record in recordList)
            {
                RecordRow row = table.CreateRow();
                table.Rows.Add(row);
                for (int intColumn = 0; intColumn < table.Columns.Count; intColumn++)
                    row[table.Columns[intColumn]] = record.TryGetValue(names[intColumn], out string value) ? value ?? string.Empty : string.Empty;
            }
            return table;
        }
    }
}
