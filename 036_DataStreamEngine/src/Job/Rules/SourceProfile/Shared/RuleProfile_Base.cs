using System;
using DataStream.Engine.Job.Constant;
using DataStream.Engine.Job.Processors.Interface;

namespace DataStream.Engine.Job.Rules.SourceProfile.Shared
{
    /// <summary>
    /// How the sources of one source container (ContainerID) are read.
    /// </summary>
    public abstract class RuleProfile_Base : JobRule_Base, ISourceProfile
    {
        private Guid _containerID = Guid.Empty;

        public override JobClass JobClass => JobClass.SourceFormat;

        public Guid ContainerID { get => _containerID; set => SetAndNotify(ref _containerID, value); }
    }
}
