using System.IO;
using DataStream.Engine.Job.Rules.OutputFormat.Shared;
using WelmeLio.Core.DynamicTable.Grid.ReportOutput;
using WelmeLio.Core.TextTable.Implementation.TableRecord;

namespace DataStream.Engine.Job.Rules.OutputFormat.Formatters
{
    /// <summary>
    /// A page holding the rows as an HTML table, the column names as its header.
    /// </summary>
    public class RuleFormat_HTML : RuleFormat_Text
    {
        public override string Extension => ".html";

        public override void WriteTable(RecordTable table, TextWriter textWriter)
        {
            TableExport.Export(table, storage => new ExportProcessorHTML(storage, true), textWriter);
        }
    }
}
