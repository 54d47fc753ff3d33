using DataStream.Engine.Job.Rules.OutputFormat.Shared;

namespace DataStream.Engine.Job.Rules.OutputFormat.Formatters
{
    /// <summary>
    /// The rows added to a table of a SQL Server output.
    /// </summary>
    public class RuleFormat_SQLTable : RuleFormat_Base
    {
        public override string Extension => string.Empty;
    }
}
