using DataStream.Engine.Job.Interface;

namespace DataStream.Engine.Job.Rules
{
    public abstract class JobRule_Base : IJobRule
    {
        public string ExternalID { get; set; } = string.Empty;
    }
}
