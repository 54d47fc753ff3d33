using System.IO;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataApp.Shared.Engine.Exchange.Target.Descriptor;
using DataApp.Shared.Engine.Exchange.Target.Interface;

namespace DataStream.Engine.Job.Rules.OutputContainer.Containers
{
    /// <summary>
    /// Writes each source to a file of the same name in a folder, in the source's data profile.
    /// </summary>
    public class RuleOutput_Directory : RuleOutput_Base
    {
        public string DirectoryPath { get; set; } = string.Empty;

        public override ITargetDescriptor CreateTarget(ISourceDescriptor source)
        {
            return new TargetDescriptorFile(Path.Combine(Path.GetFullPath(DirectoryPath), source.Name), source.Profile);
        }
    }
}
