using static WelmeLio.Core.Text.TextFile.TextFileEncoding;

namespace DataStream.Engine.Job.Rules.Model
{
    /// <summary>
    /// How an output text file is written: the source's encoding or a chosen one, (Specific: one of the system's).
    /// </summary>
    public class TextFileOutput : JobRuleElement
    {
        private bool _useSourceEncoding = true;
        private EncodingSupported _encoding = EncodingSupported.UTF8;

        public bool UseSourceEncoding { get => _useSourceEncoding; set => SetAndNotify(ref _useSourceEncoding, value); }

        public EncodingSupported Encoding { get => _encoding; set => SetAndNotify(ref _encoding, value); }
    }
}
