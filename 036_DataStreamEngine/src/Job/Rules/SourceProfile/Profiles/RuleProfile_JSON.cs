using DataStream.Engine.Job.Rules.SourceProfile.Shared;

namespace DataStream.Engine.Job.Rules.SourceProfile.Profiles
{
    /// <summary>
    /// Reads the records of a JSON file.
    /// </summary>
    public class RuleProfile_JSON : RuleProfile_Text
    {
    }
}
