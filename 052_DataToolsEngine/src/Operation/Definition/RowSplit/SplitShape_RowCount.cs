/*
 * Cuts the rows into consecutive blocks of RowCount, naming the parts "1", "2" and so on.
 */
using System.Collections.Generic;
using System.Globalization;
using WelmeLio.Core.TextTable.Implementation.TableRecord;

namespace DataTools.Engine.Operation.Definition.RowSplit
{
    /// <summary>
    /// Every RowCount rows go to the next part, numbered from 1.
    /// </summary>
    public class SplitShape_RowCount : SplitShape_Base
    {
        private int _rowCount = 1000;

        public int RowCount { get => _rowCount; set => SetAndNotify(ref _rowCount, value); }

        public override bool CanExecute() => _rowCount > 0;

        public override IList<KeyValuePair<string, List<RecordRow>>> Split(RecordTable table)
        {
            var parts = new List<KeyValuePair<string, List<RecordRow>>>();
            for (int intRow = 0; intRow < table.Rows.Count; intRow++)
            {
                // A new part starts at each multiple of RowCount. With 2500 rows and RowCount
                // 1000, parts 1 and 2 get 1000 rows and part 3 gets 500. An empty table gives no
                // parts.
                if (intRow % _rowCount == 0)
                    parts.Add(new KeyValuePair<string, List<RecordRow>>((parts.Count + 1).ToString(CultureInfo.InvariantCulture), new List<RecordRow>()));
                parts[parts.Count - 1].Value.Add(table.Rows[intRow]);
            }
            return parts;
        }
    }
}
