/*
 * Finds the source descriptors that one source profile yields, as an asynchronous worker action.
 * Initialise sets the progress message. Execute asks the JobExecutor to find sources for the given
 * SourceProfile and stores them as a list on the monitor's Result. Abandon has nothing to stop.
 */
using System.Collections.Generic;
using System.Linq;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataStream.Engine.Job.Processors.Interface;
using DataStream.Engine.Job;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;

namespace DataStream.Engine.Actions.Preview
{
    public class FindSourceDescriptorsParams
    {
        public JobExecutor ProcessorExecutor { get; set; }

        public ISourceProfile SourceProfile { get; set; }
    }

    public class FindSourceDescriptorsResult
    {
        public List<ISourceDescriptor> Result { get; set; }
    }

    public class FindSourceDescriptorsAction : IAsynAction<FindSourceDescriptorsParams, FindSourceDescriptorsResult>
    {
        public void Initialise(Monitor<FindSourceDescriptorsParams, FindSourceDescriptorsResult> monitor)
        {
            monitor.SetMessageTemplate("Finding files");
        }

        public void Execute(Monitor<FindSourceDescriptorsParams, FindSourceDescriptorsResult> monitor)
        {
            // ToList forces FindSources to run fully within Execute, so the whole search happens
            // inside the action's run.
            monitor.Result = new FindSourceDescriptorsResult { Result = monitor.Parameter.ProcessorExecutor.FindSources(monitor.Parameter.SourceProfile).ToList() };
        }

        public void Abandon()
        {
        }
    }
}
