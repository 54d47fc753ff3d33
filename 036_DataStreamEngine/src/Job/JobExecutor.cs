using System.Collections.Generic;
using System.Linq;
using DataApp.Shared.Engine.Exchange.Target.Interface;
using DataStream.Engine.Job.Processors.Interface;
using DataApp.Shared.Engine.Exchange.Model;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataStream.Engine.Job.Interface;
using DataStream.Engine.Job.Rules.OutputContainer.Shared;

namespace DataStream.Engine.Job
{
    /// <summary>
    /// Runs a Job's rules in an environment: every source found is paired with the target of
    /// each output (or with no target when the Job has no output).
    /// </summary>
    public class JobExecutor
    {
        private readonly JobRules _jobRules;
        private readonly IJobEnvironment _environment;

        public JobExecutor(JobRules jobRules, IJobEnvironment environment)
        {
            _jobRules = jobRules;
            _environment = environment;
        }

        public List<DescriptorPair> CreateDescriptors()
        {
            return CreateDescriptors(_jobRules.SourceContainers.SelectMany(sourceContainer => sourceContainer.FindSources(_environment)), null);
        }

        public IEnumerable<ISourceContainer> SourceContainers => _jobRules.SourceContainers;

        public IEnumerable<IOutputContainer> OutputContainers => _jobRules.OutputContainers;

        public IEnumerable<ISourceProfile> FindProfiles(ISourceContainer sourceContainer)
        {
            return _jobRules.SourceProfiles.Where(profile => profile.ContainerID == sourceContainer.ID);
        }

        public IEnumerable<IOutputFormat> FindFormats(IOutputContainer outputContainer)
        {
            return _jobRules.OutputFormats.Where(format => format.ContainerID == outputContainer.ID);
        }

        /// <summary>
        /// The sources of the profile's container (none when the container is gone).
        /// </summary>
        public IEnumerable<ISourceDescriptor> FindSources(ISourceProfile sourceProfile)
        {
            ISourceContainer container = SourceContainers.FirstOrDefault(source => source.ID == sourceProfile.ContainerID);
            return container?.FindSources(_environment) ?? Enumerable.Empty<ISourceDescriptor>();
        }

        /// <summary>
        /// The target the format's container makes for a source.
        /// </summary>
        public IEnumerable<ITargetDescriptor> FindTargets(ISourceDescriptor source, IOutputFormat outputFormat)
        {
            IOutputContainer container = OutputContainers.FirstOrDefault(output => output.ID == outputFormat.ContainerID);
            if (container != null)
                yield return container.CreateTarget(source);
        }

        /// <summary>
        /// The pairs of the given sources with every output container, at most maximumTasks of them.
        /// </summary>
        public List<DescriptorPair> CreateDescriptors(IEnumerable<ISourceDescriptor> sources, int? maximumTasks)
        {
            List<DescriptorPair> descriptors = new List<DescriptorPair>();
            foreach (ISourceDescriptor source in sources)
            {
                if (_jobRules.OutputContainers.Count == 0)
                    descriptors.Add(new DescriptorPair(source, null));
                foreach (RuleOutput_Base outputContainer in _jobRules.OutputContainers)
                    descriptors.Add(new DescriptorPair(source, outputContainer.CreateTarget(source)));
            }
            return maximumTasks.HasValue ? descriptors.Take(maximumTasks.Value).ToList() : descriptors;
        }
    }
}
