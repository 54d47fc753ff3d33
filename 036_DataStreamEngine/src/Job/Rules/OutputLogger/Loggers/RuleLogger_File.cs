using DataStream.Engine.Job.Rules.OutputLogger.Shared;
using static WelmeLio.Core.Text.TextFile.TextFileEncoding;

namespace DataStream.Engine.Job.Rules.OutputLogger.Loggers
{
    /// <summary>
    /// Writes one log line per target into a text file of a directory output container.
    /// </summary>
    public class RuleLogger_File : RuleLogger_Base
    {
        private EncodingSupported _encoding = EncodingSupported.UTF8;
        private string _template = string.Empty;

        public EncodingSupported Encoding { get => _encoding; set => SetAndNotify(ref _encoding, value); }

        /// <summary>
        /// The text of each log line; tokens name the source and target.
        /// </summary>
        public string Template { get => _template; set => SetAndNotify(ref _template, value); }
    }
}
