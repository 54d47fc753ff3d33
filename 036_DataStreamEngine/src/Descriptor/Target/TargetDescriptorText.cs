/*
 * Writes records as text through a text output format, either to a file in the target's folder or
 * to a writer supplied for preview. Both use the same format call, so a preview shows what the
 * file would hold.
 */
using System.IO;
using System.Text;
using DataApp.Shared.Engine.Exchange.LoggerDescriptor.Interface;
using DataApp.Shared.Engine.Exchange.Shaper.Interface;
using DataStream.Engine.Job.Rules.OutputFormat.Shared;
using WelmeLio.Core.TextTable.Implementation.TableRecord;

namespace DataStream.Engine.Descriptor.Target
{
    /// <summary>
    /// A text file written in a text format (UTF-8); its folder is created when missing. Its text
    /// can be previewed.
    /// </summary>
    public class TargetDescriptorText : TargetDescriptorFormat
    {
        private readonly RuleFormat_Text _format;

        /// <summary>
        /// The path is split into file name and folder, and group targets go into that same folder.
        /// </summary>
        public TargetDescriptorText(string filePath, RuleFormat_Text format, ITargetNamer shaper, ILoggerDescriptor logger)
            : base(Path.GetFileName(filePath), Path.GetDirectoryName(filePath), shaper, logger)
        {
            _format = format;
        }

        /// <summary>
        /// With true, CreateTarget passes WriteText to the buffer for preview.
        /// </summary>
        public override bool SupportPreview => true;

        protected override void WriteTable(string targetName, RecordTable table)
        {
            Directory.CreateDirectory(LocationName);
            // With append false an existing file is overwritten, and UTF8Encoding(false) writes no
            // byte-order mark.
            using (StreamWriter textWriter = new StreamWriter(Path.Combine(LocationName, targetName), false, new UTF8Encoding(false)))
            {
                _format.WriteTable(table, textWriter);
            }
        }

        /// <summary>
        /// The caller owns the writer, so it is left open here.
        /// </summary>
        protected override void WriteText(RecordTable table, TextWriter textWriter)
        {
            _format.WriteTable(table, textWriter);
        }
    }
}
