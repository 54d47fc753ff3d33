using System.IO;
using DataStream.Engine.Job.Rules.OutputFormat.Shared;
using WelmeLio.Core.DynamicTable.Grid.ReportOutput;
using WelmeLio.Core.TextTable.Implementation.TableRecord;

namespace DataStream.Engine.Job.Rules.OutputFormat.Formatters
{
    /// <summary>
    /// An XML document: a Row element for each row, holding an element named after each column.
    /// </summary>
    public class RuleFormat_XML : RuleFormat_Text
    {
        public override string Extension => ".xml";

        public override void WriteTable(RecordTable table, TextWriter textWriter)
        {
            TableExport.Export(table, storage => new ExportProcessorXML(storage), textWriter);
        }
    }
}
