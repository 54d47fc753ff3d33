namespace DataStream.Engine.Job.Rules.Model
{
    /// <summary>
    /// The text settings of a source file.
    /// </summary>
    public class TextFileSource : JobRuleElement
    {
    }
}
