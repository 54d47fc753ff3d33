using System.IO;
using DataApp.Shared.Engine.Exchange.LoggerDescriptor.Interface;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataStream.Engine.Descriptor.Logger;
using DataStream.Engine.Job.Processors.Interface;
using DataStream.Engine.Job.Rules.OutputContainer.Containers;
using DataStream.Engine.Job.Rules.OutputLogger.Shared;
using WelmeLio.Core.Text.TextFile;
using static WelmeLio.Core.Text.TextFile.TextFileEncoding;

namespace DataStream.Engine.Job.Rules.OutputLogger.Loggers
{
    /// <summary>
    /// Writes one log line per target into a text file of a directory output container (its
    /// ContainerID, or else the container written to): the file is named after the rule
    /// ("DataStream.log" without a name) and lines are added to it.
    /// </summary>
    public class RuleLogger_File : RuleLogger_Base
    {
        /// <summary>
        /// The log line written for each target when no template is given.
        /// </summary>
        public const string DefaultTemplate = "{Source.Name} - {Target.Name}";

        private EncodingSupported _encoding = EncodingSupported.UTF8;
        private string _template = string.Empty;

        public EncodingSupported Encoding { get => _encoding; set => SetAndNotify(ref _encoding, value); }

        /// <summary>
        /// The text of each log line; tokens name the source and target ({Source.Name},
        /// {Source.Extension}, {Target.Name}, {Target.ContainerID}, {System.Now} ...).
        /// </summary>
        public string Template { get => _template; set => SetAndNotify(ref _template, value); }

        public override ILoggerDescriptor CreateLogger(ISourceDescriptor source, IOutputContainer container, IOutputFormat format)
        {
            RuleOutput_Directory directory = ((GetRootElement() as JobRules)?.OutputContainers.FindByID(ContainerID) ?? container) as RuleOutput_Directory;
            if (directory == null)
                return null;

            string strFile = Path.Combine(directory.ResolvedPath, (string.IsNullOrEmpty(Name) ? "DataStream" : Name) + ".log");
            return new LoggerDescriptorFile(strFile, string.IsNullOrEmpty(Template) ? DefaultTemplate : Template, TextFileEncoding.CreateEncoding(Encoding, false) ?? System.Text.Encoding.UTF8, source, container, format);
        }
    }
}
