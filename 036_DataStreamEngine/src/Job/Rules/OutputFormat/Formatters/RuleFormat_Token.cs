using System;
using System.IO;
using System.Linq;
using DataStream.Engine.Job.Rules.OutputFormat.Shared;
using WelmeLio.Core.TextTable.Implementation.TableRecord;

namespace DataStream.Engine.Job.Rules.OutputFormat.Formatters
{
    /// <summary>
    /// Text split by separator tokens, as the Token profile reads it: the column names, then each
    /// row, a record per line (or split by RecordSeparator) and its fields split by FieldSeparator
    /// (or a field per line, the records then split by an empty line).
    /// </summary>
    public class RuleFormat_Token : RuleFormat_Text
    {
        private bool _recordSeparateNewLine = true;
        private bool _fieldSeparateNewLine;
        private string _recordSeparator = ";";
        private string _fieldSeparator = "|";

        public override string Extension => ".txt";

        public bool RecordSeparateNewLine { get => _recordSeparateNewLine; set => SetAndNotify(ref _recordSeparateNewLine, value); }

        public bool FieldSeparateNewLine { get => _fieldSeparateNewLine; set => SetAndNotify(ref _fieldSeparateNewLine, value); }

        public string RecordSeparator { get => _recordSeparator; set => SetAndNotify(ref _recordSeparator, value); }

        public string FieldSeparator { get => _fieldSeparator; set => SetAndNotify(ref _fieldSeparator, value); }

        public override void WriteTable(RecordTable table, TextWriter textWriter)
        {
            string fieldSeparator = FieldSeparateNewLine ? Environment.NewLine : FieldSeparator;
            string recordSeparator = RecordSeparateNewLine ? (FieldSeparateNewLine ? Environment.NewLine + Environment.NewLine : Environment.NewLine) : RecordSeparator;
            int[] columns = Enumerable.Range(0, table.Columns.Count).ToArray();

            textWriter.Write(string.Join(fieldSeparator, columns.Select(index => table.Columns[index].Name)));
            foreach (RecordRow row in table.Rows)
            {
                textWriter.Write(recordSeparator);
                textWriter.Write(string.Join(fieldSeparator, columns.Select(index => row[table.Columns[index]] ?? string.Empty)));
            }
            textWriter.Flush();
        }
    }
}
