/*
 * Writes one line of text per row of a RecordTable, filling in the Template's tokens from that
 * row. WriteTable copies the table into a report table through TableExport.CreateReport and moves
 * a RowNavigator through it. The TokenProcessor's resolver reads from that same navigator, so each
 * resolved line takes its values from whichever row the loop has reached.
 */
using System.IO;
using DataStream.Engine.Job.Rules.OutputFormat.Shared;
using WelmeLio.Core.DynamicTable.ReportSource;
using WelmeLio.Core.DynamicTable.Scripting;
using WelmeLio.Core.Text.Serialisation.Scripting;
using WelmeLio.Core.Text.Serialisation.Scripting.Parser;
using WelmeLio.Core.TextTable.Implementation.TableRecord;

namespace DataStream.Engine.Job.Rules.OutputFormat.Formatters
{
    /// <summary>
    /// A line of text for each row: the Template with each {Column Name} token replaced by the
    /// row's value (an unknown name gives nothing).
    /// </summary>
    public class RuleFormat_TextTemplate : RuleFormat_Text
    {
        private string _template = string.Empty;

        public override string Extension => ".txt";

        public string Template { get => _template; set => SetAndNotify(ref _template, value); }

        public override void WriteTable(RecordTable table, TextWriter textWriter)
        {
            // The report is disposed after the loop, so the navigator and the token processor
            // built on it are used only inside this block.
            using (Table report = TableExport.CreateReport(table))
            {
                RowNavigator navigator = new RowNavigator(report);
                // The resolver is given the navigator itself rather than a row, so each call to
                // ResolveStringTokens sees the current position.
                TokenProcessor tokenProcessor = new TokenProcessor(new TokenParserDirect { CleanWhiteSpace = false }, new ReportSourceTokenResolver(navigator));
                // An empty table writes no line at all.
                for (bool bRow = navigator.MoveFirst(); bRow; bRow = navigator.MoveNext())
                    textWriter.WriteLine(tokenProcessor.ResolveStringTokens(Template, string.Empty));
            }
            // The writer is flushed but not disposed, so the caller keeps it.
            textWriter.Flush();
        }
    }
}
