using System.IO;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataApp.Shared.Engine.Exchange.Target.Descriptor;
using DataApp.Shared.Engine.Exchange.Target.Interface;
using DataStream.Engine.Job.Rules.OutputContainer.Shared;

namespace DataStream.Engine.Job.Rules.OutputContainer.Containers
{
    /// <summary>
    /// Writes each source to a file of the same name in a folder, in the source's data profile.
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
            return new TargetDescriptorFile(Path.Combine(Path.GetFullPath(DirectoryPath), source.Name), source.Profile);
        }
    }
}
