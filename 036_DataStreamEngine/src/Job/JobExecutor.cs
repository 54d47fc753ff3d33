using System.Collections.Generic;
using DataApp.Shared.Engine.Exchange.Model;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataStream.Engine.Job.Interface;
using DataStream.Engine.Job.Rules;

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

        public JobRules Rules => _jobRules;

        public IJobEnvironment Environment => _environment;

        public List<DescriptorPair> CreateDescriptors()
        {
            List<DescriptorPair> descriptors = new List<DescriptorPair>();
            foreach (RuleSource_Base sourceContainer in _jobRules.SourceContainers)
            {
                foreach (ISourceDescriptor source in sourceContainer.FindSources(_environment))
                {
                    if (_jobRules.OutputContainers.Count == 0)
                    {
                        descriptors.Add(new DescriptorPair(source, null));
                    }
                    foreach (RuleOutput_Base outputContainer in _jobRules.OutputContainers)
                    {
                        descriptors.Add(new DescriptorPair(source, outputContainer.CreateTarget(source)));
                    }
                }
            }
            return descriptors;
        }
    }
}
