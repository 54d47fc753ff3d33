using System.Collections.Generic;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataStream.Engine.Job.Constant;
using DataStream.Engine.Job.Interface;
using DataStream.Engine.Job.Processors.Interface;

namespace DataStream.Engine.Job.Rules.SourceContainer.Shared
{
    public abstract class RuleSource_Base : JobRule_Base, ISourceContainer
    {
        public override JobClass JobClass => JobClass.SourceContainer;

        public abstract IEnumerable<ISourceDescriptor> FindSources(IJobEnvironment environment);
    }
}
