using System.IO;
using DataApp.Shared.Engine.Exchange.LoggerDescriptor.Interface;
using DataApp.Shared.Engine.Exchange.Shaper.Interface;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataApp.Shared.Engine.Exchange.Target.Descriptor;
using DataApp.Shared.Engine.Exchange.Target.Interface;
using DataStream.Engine.Descriptor.Target;
using DataStream.Engine.Job.Rules.OutputContainer.Shared;
using DataStream.Engine.Job.Rules.OutputFormat.Formatters;
using DataStream.Engine.Job.Rules.OutputFormat.Shared;

namespace DataStream.Engine.Job.Rules.OutputContainer.Containers
{
    /// <summary>
    /// Writes each source to a file of the same name in a folder (ResolvedPath): in the source's
    /// data profile, or in a format (text, SQLite) with the format's extension.
    /// </summary>
    public class RuleOutput_Directory : RuleOutput_Base
    {
        private string _directoryPath = string.Empty;

        public string DirectoryPath { get => _directoryPath; set { if (SetAndNotify(ref _directoryPath, value)) RaisePropertyChanged(nameof(ResolvedPath)); } }

        /// <summary>
        /// DirectoryPath, with a relative path taken from the Job's folder.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string ResolvedPath => JobPathHelper.ResolvePath(GetRootElement() as JobRules, DirectoryPath);

        public override ITargetDescriptor CreateTarget(ISourceDescriptor source)
        {
            return new TargetDescriptorFile(Path.Combine(ResolvedPath, source.Name), source.Profile);
        }

        protected override ITargetDescriptor CreateTarget(ISourceDescriptor source, RuleFormat_Base format, ITargetNamer shaper, ILoggerDescriptor logger)
        {
            string strFile = Path.Combine(ResolvedPath, Path.GetFileNameWithoutExtension(source.Name) + format.Extension);
            switch (format)
            {
                case RuleFormat_Text formatText:
                    return new TargetDescriptorText(strFile, formatText, shaper, logger);
                case RuleFormat_SQLiteDb _:
                    return new TargetDescriptorSQLite(strFile, shaper, logger);
                default:
                    return null;
            }
        }
    }
}
