/*
 * Feeds the rows of a table already in memory to a reader one at a time: OpenSchema returns its
 * columns and rewinds to the first row, then each FetchRow hands out the table's own next row.
 */
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataApp.Shared.Engine.Exchange.Source.Model;
using WelmeLio.Core.Text.Serialisation.Collections.ValueBag;
using WelmeLio.Core.TextTable.Implementation.TableRecord;
using WelmeLio.Core.TextTable.Storage.Shared.Storage;

namespace DataApp.Shared.Engine.Exchange.Source.Common
{
    /// <summary>
    /// A source over a table already read.
    /// </summary>
    public class TableSource : ISource
    {
        private RecordTable _table;
        private int _position;

        public TableSource(RecordTable table, NameValueBagObject valueBag)
        {
            _table = table;
            // A missing value bag is replaced by an empty one, so ValueBag is never null.
            ValueBag = valueBag ?? new NameValueBagObject();
        }

        public NameValueBagObject ValueBag { get; }

        public DataColumnCollection<DataColumn> OpenSchema()
        {
            _position = 0;
            return _table.Columns;
        }

        public bool FetchRow(SourceData data)
        {
            // After Dispose, or past the last row, FetchRow returns false and leaves data
            // unchanged.
            if (_table == null || _position >= _table.Rows.Count)
                return false;
            data.Row = _table.Rows[_position++];
            return true;
        }

        public void Dispose()
        {
            _table = null;
        }
    }
}
