using System.Collections.Generic;
using System.Linq;
using DataApp.Shared.Engine.Exchange.Target.Interface;
using DataStream.Engine.Job.Processors.Interface;
using DataApp.Shared.Engine.Exchange.Model;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataStream.Engine.Job.Interface;
using DataStream.Engine.Job.Rules.OutputContainer.Shared;
using DataStream.Engine.Job.Rules.OutputFormat.Shared;
using DataStream.Engine.Job.Rules.SourceContainer.Shared;
using DataStream.Engine.Job.Rules.SourceProfile.Profiles;
using DataStream.Engine.Job.Rules.SourceProfile.Shared;

namespace DataStream.Engine.Job
{
    /// <summary>
    /// Runs a Job's rules in an environment: the sources of each source container, read through
    /// each of its profiles (or, without one, in the data profile of their extension), are paired
    /// with the target of each output container in each of its formats (or, without one, in the
    /// source's data profile); with no output a source has no target.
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
            return CreateDescriptors(_jobRules.SourceContainers.SelectMany(FindSources), null);
        }

        public IEnumerable<ISourceContainer> SourceContainers => _jobRules.SourceContainers;

        public IEnumerable<IOutputContainer> OutputContainers => _jobRules.OutputContainers;

        /// <summary>
        /// The container's profiles; for a container without one, a CSV profile that the Job
        /// doesn't hold, whose sources are read in the data profile of their extension.
        /// </summary>
        public IEnumerable<ISourceProfile> FindProfiles(ISourceContainer sourceContainer)
        {
            List<ISourceProfile> profiles = _jobRules.SourceProfiles.Where(profile => profile.ContainerID == sourceContainer.ID).ToList<ISourceProfile>();
            return profiles.Count > 0 ? profiles : new List<ISourceProfile> { new RuleProfile_CSV { ContainerID = sourceContainer.ID } };
        }

        public IEnumerable<IOutputFormat> FindFormats(IOutputContainer outputContainer)
        {
            return _jobRules.OutputFormats.Where(format => format.ContainerID == outputContainer.ID);
        }

        /// <summary>
        /// The sources of the profile's container read through the profile, or (a profile the Job
        /// doesn't hold) in the data profile of their extension; none when the container is gone.
        /// </summary>
        public IEnumerable<ISourceDescriptor> FindSources(ISourceProfile sourceProfile)
        {
            RuleSource_Base container = _jobRules.SourceContainers.FirstOrDefault(source => source.ID == sourceProfile.ContainerID);
            if (container == null)
                return Enumerable.Empty<ISourceDescriptor>();
            RuleProfile_Base profile = _jobRules.SourceProfiles.FindByID(sourceProfile.ID);
            return profile == null ? container.FindSources(_environment) : container.FindSources(_environment, profile);
        }

        /// <summary>
        /// The target the format's container makes for a source in the format (none when the
        /// container is gone or can't hold the format).
        /// </summary>
        public IEnumerable<ITargetDescriptor> FindTargets(ISourceDescriptor source, IOutputFormat outputFormat)
        {
            RuleOutput_Base container = _jobRules.OutputContainers.FirstOrDefault(output => output.ID == outputFormat.ContainerID);
            ITargetDescriptor target = container?.CreateTarget(source, (RuleFormat_Base)outputFormat);
            if (target != null)
                yield return target;
        }

        /// <summary>
        /// The pairs of the given sources with every target of the output containers, at most
        /// maximumTasks of them.
        /// </summary>
        public List<DescriptorPair> CreateDescriptors(IEnumerable<ISourceDescriptor> sources, int? maximumTasks)
        {
            List<DescriptorPair> descriptors = new List<DescriptorPair>();
            foreach (ISourceDescriptor source in sources)
            {
                if (_jobRules.OutputContainers.Count == 0)
                    descriptors.Add(new DescriptorPair(source, null));
                foreach (RuleOutput_Base outputContainer in _jobRules.OutputContainers)
                {
                    List<IOutputFormat> formats = FindFormats(outputContainer).ToList();
                    if (formats.Count == 0)
                        descriptors.Add(new DescriptorPair(source, outputContainer.CreateTarget(source)));
                    foreach (IOutputFormat format in formats)
                        descriptors.AddRange(FindTargets(source, format).Select(target => new DescriptorPair(source, target)));
                }
            }
            return maximumTasks.HasValue ? descriptors.Take(maximumTasks.Value).ToList() : descriptors;
        }

        private IEnumerable<ISourceDescriptor> FindSources(RuleSource_Base sourceContainer)
        {
            return FindProfiles(sourceContainer).SelectMany(FindSources);
        }
    }
}
