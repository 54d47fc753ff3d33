using System;
using DataApp.Shared.Engine.Exchange.LoggerDescriptor.Interface;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataStream.Engine.Job.Constant;
using DataStream.Engine.Job.Processors.Interface;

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

        /// <summary>
        /// The logger of the targets a source is written to in a format of a container; null when
        /// there is nowhere to log.
        /// </summary>
        public abstract ILoggerDescriptor CreateLogger(ISourceDescriptor source, IOutputContainer container, IOutputFormat format);
    }
}
