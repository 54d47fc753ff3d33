using DataStream.Engine.Job.Rules.OutputFormat.Shared;

namespace DataStream.Engine.Job.Rules.OutputFormat.Formatters
{
    /// <summary>
    /// A SQLite database file holding the rows in a table named after the file.
    /// </summary>
    public class RuleFormat_SQLiteDb : RuleFormat_Base
    {
        public override string Extension => ".db";
    }
}
