using DataStream.Engine.Job.Rules.SourceProfile.Shared;

namespace DataStream.Engine.Job.Rules.SourceProfile.Profiles
{
    /// <summary>
    /// Reads text split by separator tokens; records and fields may each be split by new lines.
    /// </summary>
    public class RuleProfile_Token : RuleProfile_Text
    {
        private bool _recordSeparateNewLine = true;
        private bool _fieldSeparateNewLine;

        public bool RecordSeparateNewLine { get => _recordSeparateNewLine; set => SetAndNotify(ref _recordSeparateNewLine, value); }

        public bool FieldSeparateNewLine { get => _fieldSeparateNewLine; set => SetAndNotify(ref _fieldSeparateNewLine, value); }
    }
}
