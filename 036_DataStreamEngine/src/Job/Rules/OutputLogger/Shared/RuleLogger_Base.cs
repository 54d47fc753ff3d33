using System;
using DataStream.Engine.Job.Constant;

namespace DataStream.Engine.Job.Rules.OutputLogger.Shared
{
    /// <summary>
    /// Base of the rules that log a Job's output into one of its output containers.
    /// </summary>
    public abstract class RuleLogger_Base : JobRule_Base
    {
        private Guid _containerID = Guid.Empty;

        public override JobClass JobClass => JobClass.OutputLogger;

        public Guid ContainerID { get => _containerID; set => SetAndNotify(ref _containerID, value); }
    }
}
