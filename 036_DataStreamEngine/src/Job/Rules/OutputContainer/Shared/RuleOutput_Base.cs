using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataApp.Shared.Engine.Exchange.Target.Interface;
using DataStream.Engine.Job.Constant;
using DataStream.Engine.Job.Processors.Interface;

namespace DataStream.Engine.Job.Rules.OutputContainer.Shared
{
    public abstract class RuleOutput_Base : JobRule_Base, IOutputContainer
    {
        public override JobClass JobClass => JobClass.OutputContainer;

        public abstract ITargetDescriptor CreateTarget(ISourceDescriptor source);
    }
}
