using System;
using DataApp.Shared.Engine.Exchange.LoggerDescriptor.Interface;
using DataApp.Shared.Engine.Exchange.Shaper.Interface;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataApp.Shared.Engine.Exchange.Target.Interface;
using DataStream.Engine.Job.Constant;
using DataStream.Engine.Job.Processors.Interface;
using DataStream.Engine.Job.Rules.OutputFormat.Shared;
using DataStream.Engine.Job.Rules.OutputLogger.Shared;
using DataStream.Engine.Job.Rules.OutputShaper.Shared;

namespace DataStream.Engine.Job.Rules.OutputContainer.Shared
{
    public abstract class RuleOutput_Base : JobRule_Base, IOutputContainer
    {
        public override JobClass JobClass => JobClass.OutputContainer;

        /// <summary>
        /// The target of a source written in the source's data profile (a Job without a format).
        /// </summary>
        public abstract ITargetDescriptor CreateTarget(ISourceDescriptor source);

        /// <summary>
        /// The target of a source written in a format of this container, split by the format's
        /// shaper and logged by its logger; null when the container can't hold the format.
        /// </summary>
        public ITargetDescriptor CreateTarget(ISourceDescriptor source, RuleFormat_Base format)
        {
            JobRules jobRules = GetRootElement() as JobRules;
            RuleShaper_Base shaper = format.ShaperID.HasValue ? jobRules?.OutputShapers.FindByID(format.ShaperID.Value) : null;
            RuleLogger_Base logger = format.LoggerID.HasValue ? jobRules?.OutputLoggers.FindByID(format.LoggerID.Value) : null;
            return CreateTarget(source, format, shaper?.CreateNamer(), logger?.CreateLogger(source, this, format));
        }

        protected abstract ITargetDescriptor CreateTarget(ISourceDescriptor source, RuleFormat_Base format, ITargetNamer shaper, ILoggerDescriptor logger);
    }
}
