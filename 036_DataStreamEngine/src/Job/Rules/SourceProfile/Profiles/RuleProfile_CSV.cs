using DataStream.Engine.Job.Rules.SourceProfile.Shared;

namespace DataStream.Engine.Job.Rules.SourceProfile.Profiles
{
    /// <summary>
    /// Reads delimited text.
    /// </summary>
    public class RuleProfile_CSV : RuleProfile_Text
    {
    }
}
