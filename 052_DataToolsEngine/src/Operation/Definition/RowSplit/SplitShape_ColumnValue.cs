/*
 * Splits rows by the value held in a named column, giving one part per entry that names a column,
 * and each part takes the entry's value as its name. Entries are tried in list order, and a row
 * goes only to the first one it matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataTools.Engine.Operation.Definition.RowSplit.Model;
using DataTools.Engine.Operation.Definition.Shared;
using WelmeLio.Core.TextTable.Implementation.TableRecord;

namespace DataTools.Engine.Operation.Definition.RowSplit
{
    /// <summary>
    /// A row goes to the part of the first entry whose column holds the entry's value; rows that
    /// match no entry are not written.
    /// </summary>
    public class SplitShape_ColumnValue : SplitShape_Base
    {
        public SplitShape_ColumnValue()
        {
            ColumnValues = new OperationElementCollection<ColumnValue>(this, nameof(ColumnValues));
        }

        public OperationElementCollection<ColumnValue> ColumnValues { get; }

        /// <summary>
        /// Each entry is cloned, so the copy shares no element with this list. Load then attaches
        /// the clones to the copy's own collection.
        /// </summary>
        public override object Clone()
        {
            var copy = new SplitShape_ColumnValue();
            copy.ColumnValues.Load(ColumnValues.Select(v => (ColumnValue)v.Clone()));
            return copy;
        }

        public override bool CanExecute() => ColumnValues.Any(v => !string.IsNullOrEmpty(v.Column));

        public override IList<KeyValuePair<string, List<RecordRow>>> Split(RecordTable table)
        {
            // Entries without a column are dropped here, as in CanExecute. This keeps parts
            // matching the kept entries index by index.
            var entries = ColumnValues.Where(v => !string.IsNullOrEmpty(v.Column)).ToList();
            var parts = entries.Select(v => new KeyValuePair<string, List<RecordRow>>(v.Value ?? string.Empty, new List<RecordRow>())).ToList();

            foreach (RecordRow row in table.Rows)
            {
                for (int intEntry = 0; intEntry < entries.Count; intEntry++)
                {
                    // When the table gives no column for the name, the entry is passed over. Null
                    // cells and null values both compare as empty, so an empty value catches empty
                    // cells. The ordinal comparison is case sensitive.
                    var column = table.Columns[entries[intEntry].Column];
                    if (column != null && string.Equals(row[column] ?? string.Empty, entries[intEntry].Value ?? string.Empty, StringComparison.Ordinal))
                    {
                        parts[intEntry].Value.Add(row);
                        break;
                    }
                }
            }
            return parts;
        }
    }
}
