namespace DataStream.Engine.Job.Rules
{
    /// <summary>
    /// Base of the rules that log a Job's output.
    /// </summary>
    public abstract class RuleLogger_Base : JobRule_Base
    {
    }
}
