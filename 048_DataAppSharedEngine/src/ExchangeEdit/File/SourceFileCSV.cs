/*
 * Reads rows of a delimited text file, which may be gzip-compressed, by parsing lines lazily from
 * a stream reader. The constructor opens the file, picks the encoding and delimiters, and sets up
 * the line enumerator. OpenSchema must be called once before FetchRowText. It consumes the first
 * line as the header or, without a header, holds it back as the first data row.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using DataApp.Shared.Engine.ExchangeEdit.Configuration;
using DataApp.Shared.Engine.ExchangeEdit.Interface;
using DataApp.Shared.Engine.Helper;
using WelmeLio.Core.Text.TextFile;
using WelmeLio.Core.TextTable.Shared;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable;
using WelmeLio.Core.TextTable.TableReader.TabularParser;

namespace DataApp.Shared.Engine.ExchangeEdit.File
{
    /// <summary>
    /// Reads a delimited text file row by row. With auto detection on, the separator is taken from
    /// the first lines of the file.
    /// </summary>
    public class SourceFileCSV : ISource
    {
        private readonly FileStream _fileStream;
        private readonly StreamReader _reader;
        private readonly IEnumerator<List<string>> _lines;
        private readonly bool _hasHeader;
        private List<string> _firstRow;

        public SourceFileCSV(string fileName, ConfigurationCSV configuration, ExchangeOptionsCSV options)
        {
            _hasHeader = configuration.HasHeader;
            // FileShare.ReadWrite lets the file stay open for writing elsewhere while it is read.
            _fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

            Stream stream = _fileStream;
            if (configuration.Compressed)
                stream = new GZipStream(_fileStream, CompressionMode.Decompress);

            Encoding encoding = TextFileEncoding.GetFileEncoding(fileName, configuration.AutoDetectFallbackEncoding);
            _reader = new StreamReader(stream, encoding, true);

            DelimeterSet delimeters = new DelimeterSet(configuration.Delimeters);
            // Detection is skipped for compressed files because the sample is read straight from
            // the file on disk, which would be gzip bytes. The sample comes from a second reader,
            // so the main reader still starts at the beginning.
            if (options.AutoDetectEnabled && !configuration.Compressed)
            {
                char[] sample = new char[8192];
                int read;
                using (StreamReader sampleReader = new StreamReader(fileName, encoding, true))
                    read = sampleReader.Read(sample, 0, sample.Length);
                CellBlockExtensions.DetectDelimeters(delimeters, new string(sample, 0, read), options);
                // The detected delimiters are stored in the caller's configuration as well as used
                // here.
                configuration.Delimeters = delimeters;
            }

            // MaxCellSize is in kilobytes, so the default 128 reaches the parser as 131072.
            _lines = new LineParser(delimeters, options.MaxCellSize * 1024).ParseLines(_reader).GetEnumerator();
        }

        public long Size => _fileStream.Length;

        /// <summary>
        /// Counts bytes taken from the file stream, which can run ahead of the rows returned
        /// because of reader buffering. For a gzip file, both this and Size are compressed bytes.
        /// </summary>
        public long Position => _fileStream.Position;

        /// <summary>
        /// The header row names the columns; without a header the first row only sets the count.
        /// </summary>
        public ColumnCollection OpenSchema()
        {
            ColumnCollection columns = new ColumnCollection();
            // An empty file yields an empty column collection and holds nothing back.
            if (!_lines.MoveNext())
                return columns;

            List<string> first = _lines.Current;
            columns.BeginEdit();
            foreach (string name in first)
                columns.AddNextName(_hasHeader ? name : string.Empty);
            columns.EndEdit();

            if (!_hasHeader)
                _firstRow = first;

            return columns;
        }

        public List<string> FetchRowText()
        {
            if (_firstRow != null)
            {
                List<string> row = _firstRow;
                _firstRow = null;
                return row;
            }

            return _lines.MoveNext() ? _lines.Current : null;
        }

        public void Dispose()
        {
            _lines.Dispose();
            _reader.Dispose();
            _fileStream.Dispose();
        }
    }
}
