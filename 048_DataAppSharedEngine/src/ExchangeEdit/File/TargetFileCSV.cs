/*
 * Writes a table as delimited text by passing each call on to a TextDataWriter built from the CSV
 * configuration. Open starts the output and hands over the column names. WriteRow hands over each
 * cell of a row in column order, with a running row number. Close finishes the output only for a
 * complete write, then disposes the writer.
 */
using System.IO;
using DataApp.Shared.Engine.ExchangeEdit.Configuration;
using DataApp.Shared.Engine.ExchangeEdit.Interface;
using WelmeLio.Core.TextTable.Shared;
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
        private readonly TextDataWriter _dataWriter;
        /// <summary>
        /// The zero-based number of the next row; the third row written gets 2.
        /// </summary>
        private int _rowIndex;

        public TargetFileCSV(TextWriter writer, ConfigurationCSV configuration)
        {
            _dataWriter = new TextDataWriter(writer, configuration.Delimeters, configuration.LineSeperator, configuration.CellSeperator)
            {
                IncludeHeaders = configuration.HasHeader,
                AlwaysSurround = configuration.AlwaysSurround ? CSVQuoteMode.Always : CSVQuoteMode.AsNeeded,
                AppendExtraLine = configuration.AppendExtraLine
            };
        }

        public void Open(IColumnCollection columns)
        {
            _dataWriter.OutputOpen();
            int index = 0;
            foreach (Column column in columns)
                _dataWriter.ColumnOutput(index++, column.Name);
        }

        public void WriteRow(IColumnCollection columns, Row row)
        {
            _dataWriter.RowOpen(_rowIndex);
            int index = 0;
            foreach (Column column in columns)
                _dataWriter.CellOutput(_rowIndex, index++, row[column]);
            _rowIndex++;
        }

        /// <summary>
        /// When complete is false the output is not closed off, but the writer is still disposed.
        /// </summary>
        public void Close(IColumnCollection columns, bool complete)
        {
            if (complete)
                _dataWriter.OutputClose();
            _dataWriter.Dispose();
        }
    }
}
