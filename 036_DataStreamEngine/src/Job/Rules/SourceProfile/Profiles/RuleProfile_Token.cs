using System;
using System.IO;
using System.Linq;
using DataApp.Shared.Engine.FormatList;
using DataStream.Engine.Job.Rules.SourceProfile.Shared;
using WelmeLio.Core.TextTable.Implementation.TableRecord;

namespace DataStream.Engine.Job.Rules.SourceProfile.Profiles
{
    /// <summary>
    /// Reads text split by separator tokens; records and fields may each be split by new lines
    /// (both: a field per line and the records split by an empty line). The first record holds
    /// the column names.
    /// </summary>
    public class RuleProfile_Token : RuleProfile_Text
    {
        private bool _recordSeparateNewLine = true;
        private bool _fieldSeparateNewLine;
        private string _recordSeparator = ";";
        private string _fieldSeparator = "|";

        public bool RecordSeparateNewLine { get => _recordSeparateNewLine; set => SetAndNotify(ref _recordSeparateNewLine, value); }

        public bool FieldSeparateNewLine { get => _fieldSeparateNewLine; set => SetAndNotify(ref _fieldSeparateNewLine, value); }

        /// <summary>
        /// Splits the records when they are not split by new lines.
        /// </summary>
        public string RecordSeparator { get => _recordSeparator; set => SetAndNotify(ref _recordSeparator, value); }

        /// <summary>
        /// Splits the fields when they are not split by new lines.
        /// </summary>
        public string FieldSeparator { get => _fieldSeparator; set => SetAndNotify(ref _fieldSeparator, value); }

        public override RecordTable ReadTable(TextReader textReader, DataProfile dataProfile)
        {
            string strText = textReader.ReadToEnd().Replace("\r\n", "\n").Replace('\r', '\n');
            string fieldSeparator = FieldSeparateNewLine ? "\n" : FieldSeparator;
            string recordSeparator = RecordSeparateNewLine ? (FieldSeparateNewLine ? "\n\n" : "\n") : RecordSeparator;
            string[][] records = strText.Split(new[] { recordSeparator }, StringSplitOptions.RemoveEmptyEntries)
                .Select(record => record.Trim('\n'))
                .Where(record => record.Length > 0)
                .Select(record => record.Split(new[] { fieldSeparator }, StringSplitOptions.None))
                .ToArray();

            RecordTable table = new RecordTable();
            if (records.Length == 0)
                return table;

            foreach (string name in records[0])
                table.Columns.Add(name);
            foreach (string[] fields in records.Skip(1))
            {
                RecordRow row = table.CreateRow();
                table.Rows.Add(row);
                for (int intColumn = 0; intColumn < table.Columns.Count; intColumn++)
                    row[table.Columns[intColumn]] = intColumn < fields.Length ? fields[intColumn] : string.Empty;
            }
            return table;
        }
    }
}
