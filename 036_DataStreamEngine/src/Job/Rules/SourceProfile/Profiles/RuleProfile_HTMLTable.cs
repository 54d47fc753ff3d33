using DataStream.Engine.Job.Rules.SourceProfile.Shared;

namespace DataStream.Engine.Job.Rules.SourceProfile.Profiles
{
    /// <summary>
    /// Reads a table of an HTML page.
    /// </summary>
    public class RuleProfile_HTMLTable : RuleProfile_Text
    {
    }
}
