/*
 * Writes a table as CSV by passing it to DataProfileHelper with a profile named "CSV" whose
 * extensions are ".csv"; the helper does the writing.
 */
using System.IO;
using DataApp.Shared.Engine.FormatList;
using DataApp.Shared.Engine.FormatList.Helper;
using DataStream.Engine.Job.Rules.OutputFormat.Shared;
using WelmeLio.Core.TextTable.Implementation.TableRecord;

namespace DataStream.Engine.Job.Rules.OutputFormat.Formatters
{
    /// <summary>
    /// Comma separated text, quoted where needed, with a header row.
    /// </summary>
    public class RuleFormat_CSV : RuleFormat_Text
    {
        public override string Extension => ".csv";

        public override void WriteTable(RecordTable table, TextWriter textWriter)
        {
            DataProfileHelper.WriteTable(new DataProfile { Name = "CSV", Extensions = Extension }, table, textWriter);
        }
    }
}
