using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DataApp.Shared.Engine.Exchange.Constant;
using DataApp.Shared.Engine.Exchange.Model;

namespace DataStream.Engine.Job.Helper
{
    /// <summary>
    /// Marks the pairs that must not run: a target that is its own source (SourceSourceMatch),
    /// and every pair of a target written by more than one source (TargetClash). Paths are
    /// compared without case.
    /// </summary>
    public class DescriptorConflictCheck
    {
        private int _conflictCount;

        public int ConflictCount => _conflictCount;

        public bool HasConflicts() => _conflictCount > 0;

        public IEnumerable<T> ProcessTasks<T>(IEnumerable<DescriptorPair> descriptors, Func<DescriptorPair, T> createTask)
        {
            List<DescriptorPair> pairs = descriptors.ToList();
            foreach (DescriptorPair pair in pairs.Where(pair => pair.Target != null))
            {
                if (string.Equals(Path.Combine(pair.Source.Location, pair.Source.Name), pair.Target.Location, StringComparison.OrdinalIgnoreCase))
                {
                    pair.StateConflict = ConflictState.SourceSourceMatch;
                }
            }

            foreach (var group in pairs.Where(pair => pair.Target != null).GroupBy(pair => pair.Target.Location, StringComparer.OrdinalIgnoreCase).Where(group => group.Count() > 1))
            {
                foreach (DescriptorPair pair in group.Where(pair => pair.StateConflict == ConflictState.Clear))
                {
                    pair.StateConflict = ConflictState.TargetClash;
                }
            }

            _conflictCount = pairs.Count(pair => pair.StateConflict != ConflictState.Clear);
            return pairs.Select(createTask).ToList();
        }
    }
}
