/*
 * Pairs a file name with a CSV configuration and options, opening a fresh reader or writer on the
 * file for each call. The configuration object is shared with every source created here. A source
 * stores auto-detected delimiters back into it, so a target created afterwards writes with them.
 */
using System.IO;
using System.IO.Compression;
using System.Text;
using DataApp.Shared.Engine.ExchangeEdit.Configuration;
using DataApp.Shared.Engine.ExchangeEdit.Interface;
using WelmeLio.Core.Text.TextFile;

namespace DataApp.Shared.Engine.ExchangeEdit.File
{
    /// <summary>
    /// A delimited text file, read and written with a CSV configuration; a compressed
    /// configuration reads and writes gzip.
    /// </summary>
    public class AdapterFileCSV : IAdapter
    {
        private readonly string _fileName;
        private readonly ConfigurationCSV _configuration;
        private readonly ExchangeOptionsCSV _options;

        public AdapterFileCSV(string fileName, ConfigurationCSV configuration, ExchangeOptionsCSV options)
        {
            _fileName = fileName;
            _configuration = configuration;
            // Missing options fall back to the defaults: auto detection on and 128-kilobyte cells.
            _options = options ?? ExchangeOptionsCSV.Default();
        }

        public string FileName => _fileName;

        public IConfiguration Configuration => _configuration;

        public ISource CreateSource()
        {
            return new SourceFileCSV(_fileName, _configuration, _options);
        }

        public ITarget CreateTarget()
        {
            // FileMode.Create replaces any existing file, and FileShare.Read lets others read the
            // file while it is written.
            Stream stream = new FileStream(_fileName, FileMode.Create, FileAccess.Write, FileShare.Read);
            if (_configuration.Compressed)
                stream = new GZipStream(stream, CompressionMode.Compress);

            Encoding encoding = TextFileEncoding.CreateEncoding(_configuration.Encoding, true);
            return new TargetFileCSV(new StreamWriter(stream, encoding), _configuration);
        }
    }
}
