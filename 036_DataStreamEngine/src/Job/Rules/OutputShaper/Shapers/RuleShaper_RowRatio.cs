using System.ComponentModel;
using System.Linq;
using DataStream.Engine.Job.Helper;
using DataStream.Engine.Job.Rules.OutputShaper.Shared;

namespace DataStream.Engine.Job.Rules.OutputShaper.Shapers
{
    /// <summary>
    /// Splits the output rows between its buckets by their ratios.
    /// </summary>
    public class RuleShaper_RowRatio : RuleShaper_Base
    {
        public enum AllocationType
        {
            [Description("In Sequence")]
            Sequential,
            [Description("Random")]
            Random
        }

        private AllocationType _allocation = AllocationType.Sequential;
        private JobRuleCollection<RatioBucket> _buckets;

        public RuleShaper_RowRatio()
        {
            Buckets = new JobRuleCollection<RatioBucket>();
        }

        public AllocationType Allocation { get => _allocation; set => SetAndNotify(ref _allocation, value); }

        public JobRuleCollection<RatioBucket> Buckets { get => _buckets; set { _buckets = value; value?.SetOwner(this); } }

        public override object Clone()
        {
            RuleShaper_RowRatio clone = (RuleShaper_RowRatio)base.Clone();
            clone.Buckets = new JobRuleCollection<RatioBucket>();
            clone.Buckets.AddRange(Buckets.Select(bucket => (RatioBucket)bucket.Clone()));
            return clone;
        }
    }
}
