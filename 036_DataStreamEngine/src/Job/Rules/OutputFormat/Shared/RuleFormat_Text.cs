using System.IO;
using WelmeLio.Core.TextTable.Implementation.TableRecord;

namespace DataStream.Engine.Job.Rules.OutputFormat.Shared
{
    /// <summary>
    /// A format written as text: to a file, a blob, or the preview.
    /// </summary>
    public abstract class RuleFormat_Text : RuleFormat_Base
    {
        public abstract void WriteTable(RecordTable table, TextWriter textWriter);
    }
}
