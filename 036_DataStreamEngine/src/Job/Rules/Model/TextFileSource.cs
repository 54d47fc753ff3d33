using static WelmeLio.Core.Text.TextFile.TextFileEncoding;

namespace DataStream.Engine.Job.Rules.Model
{
    /// <summary>
    /// The text settings of a source file: its encoding, or none to detect it from the file.
    /// </summary>
    public class TextFileSource : JobRuleElement
    {
        private EncodingSupported? _encoding;

        public EncodingSupported? Encoding { get => _encoding; set => SetAndNotify(ref _encoding, value); }
    }
}
