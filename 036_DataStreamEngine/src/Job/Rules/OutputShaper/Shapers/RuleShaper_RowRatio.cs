using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DataApp.Shared.Engine.DataClean;
using DataApp.Shared.Engine.Exchange.Shaper.Interface;
using DataStream.Engine.Job.Helper;
using DataStream.Engine.Job.Rules.OutputShaper.Shared;
using WelmeLio.Core.TextTable.Implementation.TableRecord;

namespace DataStream.Engine.Job.Rules.OutputShaper.Shapers
{
    /// <summary>
    /// Splits the output rows between its buckets by their ratios: in sequence (of every 3 rows
    /// for ratios 2 and 1, the first two go to the first bucket and the third to the second), or
    /// at random with the same odds. A bucket's target is named with its Name after the target's.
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

        public override ITargetNamer CreateNamer() => new NamerRowRatio(Buckets.Where(bucket => bucket.Ratio > 0).Select(bucket => new KeyValuePair<string, int>(bucket.Name, bucket.Ratio)).ToList(), Allocation == AllocationType.Random);

        private class NamerRowRatio : ITargetNamer
        {
            private readonly List<KeyValuePair<string, int>> _buckets;
            private readonly int _total;
            private readonly bool _random;
            private Random _randomPick;
            private int _row;

            public NamerRowRatio(List<KeyValuePair<string, int>> buckets, bool random)
            {
                _buckets = buckets;
                _total = buckets.Sum(bucket => bucket.Value);
                _random = random;
            }

            public void Initialise(RecordTable table, IEnumerable<DataCleanRules> cleaners)
            {
                _row = 0;
                _randomPick = new Random();
            }

            /// <summary>
            /// Without a bucket every row stays in the target itself.
            /// </summary>
            public string NameRow(RecordRow row)
            {
                if (_total == 0)
                    return string.Empty;

                int position = _random ? _randomPick.Next(_total) : _row++ % _total;
                foreach (KeyValuePair<string, int> bucket in _buckets)
                {
                    if (position < bucket.Value)
                        return bucket.Key;
                    position -= bucket.Value;
                }
                return string.Empty;
            }
        }
    }
}
