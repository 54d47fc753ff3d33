namespace DataStream.Engine.Job.Rules.Model
{
    /// <summary>
    /// A source file read as it is.
    /// </summary>
    public class FileSource : JobRuleElement
    {
    }
}
