using DataApp.Shared.Engine.Exchange.Shaper.Interface;
using DataStream.Engine.Job.Constant;

namespace DataStream.Engine.Job.Rules.OutputShaper.Shared
{
    /// <summary>
    /// Base of the rules that shape a Job's output (split it into several targets).
    /// </summary>
    public abstract class RuleShaper_Base : JobRule_Base
    {
        public override JobClass JobClass => JobClass.OutputShaper;

        /// <summary>
        /// A shaper for one target: it names the group of each row as the rule says.
        /// </summary>
        public abstract ITargetNamer CreateNamer();
    }
}
