namespace DataStream.Engine.Job.Rules
{
    /// <summary>
    /// Base of the rules that shape a Job's output.
    /// </summary>
    public abstract class RuleShaper_Base : JobRule_Base
    {
    }
}
