using DataStream.Engine.Job.Rules.SourceProfile.Shared;

namespace DataStream.Engine.Job.Rules.SourceProfile.Profiles
{
    /// <summary>
    /// Reads the records of an XML file.
    /// </summary>
    public class RuleProfile_XML : RuleProfile_Text
    {
    }
}
