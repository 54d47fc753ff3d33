/*
 * Buffers a target's rows in an in-memory table and writes the whole table at once on close. Open
 * starts a fresh table with the schema's column names, and WriteRow copies each row into it. Close
 * passes the table to the write callback or, in preview mode, renders it to text appended to the
 * value bag.
 */
using System;
using System.IO;
using WelmeLio.Core.Architecture.Logging.Interface;
using WelmeLio.Core.Text.Serialisation.Collections.ValueBag;
using WelmeLio.Core.TextTable.Implementation.TableRecord;
using WelmeLio.Core.TextTable.Storage.Shared.Storage;

namespace DataApp.Shared.Engine.Exchange.Target.TableConsumer
{
    /// <summary>
    /// Collects the rows in a table and hands it to writeTable when closed successfully. In
    /// preview mode (the value bag's "Preview-Mode") a target that can show its text (writeText)
    /// adds it to the bag's "Preview-Result" instead of writing.
    /// </summary>
    public class TargetTableBuffer : TargetBase
    {
        private readonly Action<RecordTable> _writeTable;
        private readonly Action<RecordTable, TextWriter> _writeText;
        /// <summary>
        /// Null before Open and again after every Close, so one instance can be opened again for
        /// another write.
        /// </summary>
        private RecordTable _table;

        public TargetTableBuffer(Action<RecordTable> writeTable, Action<RecordTable, TextWriter> writeText, string groupName, NameValueBagObject valueBag, ILogTarget logTarget)
            : base(groupName, valueBag, logTarget)
        {
            _writeTable = writeTable;
            _writeText = writeText;
        }

        public override void Open(DataColumnCollection<DataColumn> destSchema)
        {
            _table = new RecordTable();
            for (int intColumn = 0; intColumn < destSchema.Count; intColumn++)
                _table.Columns.Add(destSchema[intColumn].Name);
        }

        /// <summary>
        /// Open must come first, since _table is null until then. Values are copied by position:
        /// the buffer's column i takes the value of destSchema column i.
        /// </summary>
        public override void WriteRow(DataColumnCollection<DataColumn> destSchema, RecordRow dataRow)
        {
            RecordRow row = _table.CreateRow();
            _table.Rows.Add(row);
            for (int intColumn = 0; intColumn < destSchema.Count; intColumn++)
                row[_table.Columns[intColumn]] = dataRow[destSchema[intColumn]];
        }

        public override void Close(DataColumnCollection<DataColumn> destSchema, bool bSuccessful)
        {
            // An unsuccessful close, or one without an Open, writes nothing but still drops the
            // table below.
            if (bSuccessful && _table != null)
            {
                if (_writeText != null && ValueBag != null && ValueBag.GetValue<bool>("Preview-Mode", false))
                {
                    StringWriter textWriter = new StringWriter();
                    _writeText(_table, textWriter);
                    // This appends rather than replaces. When several groups are written with one
                    // bag, texts "A" then "B" leave "AB" as the result.
                    ValueBag["Preview-Result"] = ValueBag.GetValue<string>("Preview-Result", string.Empty) + textWriter.ToString();
                }
                else
                {
                    _writeTable(_table);
                }
            }
            _table = null;
        }
    }
}
