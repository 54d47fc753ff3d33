using System.IO;
using DataApp.Shared.Engine.ExchangeEdit.Configuration;
using DataApp.Shared.Engine.ExchangeEdit.Interface;
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;
using WelmeLio.Core.TextTable.TabularFormat;

namespace DataApp.Shared.Engine.ExchangeEdit.File
{
    /// <summary>
    /// Writes rows as delimited text to a writer, which is closed with the target.
    /// </summary>
    public class TargetFileCSV : ITarget
    {
        private readonly TextWriter _writer;
        private readonly ConfigurationCSV _configuration;
        private readonly CellFormater _cellFormater;
        private readonly string _lineBreak;
        private bool _firstLine = true;

        public TargetFileCSV(TextWriter writer, ConfigurationCSV configuration)
        {
            _writer = writer;
            _configuration = configuration;
            _cellFormater = new CellFormater(configuration.Delimeters, configuration.CellSeperator);
            _lineBreak = LineBreak.FormatToString(configuration.LineSeperator);
        }

        public void Open(IColumnCollection columns)
        {
            if (!_configuration.HasHeader)
                return;

            string[] names = new string[columns.Count];
            int index = 0;
            foreach (Column column in columns)
                names[index++] = column.Name;
            WriteLine(names);
        }

        public void WriteRow(IColumnCollection columns, Row row)
        {
            string[] values = new string[columns.Count];
            int index = 0;
            foreach (Column column in columns)
                values[index++] = row[column];
            WriteLine(values);
        }

        public void Close(IColumnCollection columns, bool complete)
        {
            if (complete && _configuration.AppendExtraLine && !_firstLine)
                _writer.Write(_lineBreak);
            _writer.Dispose();
        }

        private void WriteLine(string[] values)
        {
            if (!_firstLine)
                _writer.Write(_lineBreak);
            _firstLine = false;

            for (int index = 0; index < values.Length; index++)
            {
                if (index > 0)
                    _writer.Write(_configuration.Delimeters.FieldSeparateString);

                string formatted = _cellFormater.ProcessString(values[index], out bool needSurround);
                needSurround |= _configuration.AlwaysSurround;
                if (needSurround)
                    _writer.Write(_configuration.Delimeters.FieldOpenString);
                _writer.Write(formatted);
                if (needSurround)
                    _writer.Write(_configuration.Delimeters.FieldCloseString.Length > 0 ? _configuration.Delimeters.FieldCloseString : _configuration.Delimeters.FieldOpenString);
            }
        }
    }
}
