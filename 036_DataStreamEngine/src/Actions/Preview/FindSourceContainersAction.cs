/*
 * Lists a Job's source containers as an asynchronous worker action. Initialise sets the progress
 * message, Execute copies JobExecutor.SourceContainers into a list on the monitor's Result, and
 * Abandon does nothing. Execute needs monitor.Parameter and its ProcessorExecutor to be set.
 */
using System.Collections.Generic;
using System.Linq;
using DataStream.Engine.Job.Processors.Interface;
using DataStream.Engine.Job;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;

namespace DataStream.Engine.Actions.Preview
{
    public class FindSourceContainersParams
    {
        public JobExecutor ProcessorExecutor { get; set; }
    }

    public class FindSourceContainersResult
    {
        public List<ISourceContainer> Result { get; set; }
    }

    public class FindSourceContainersAction : IAsynAction<FindSourceContainersParams, FindSourceContainersResult>
    {
        public void Initialise(Monitor<FindSourceContainersParams, FindSourceContainersResult> monitor)
        {
            monitor.SetMessageTemplate("Finding sources");
        }

        public void Execute(Monitor<FindSourceContainersParams, FindSourceContainersResult> monitor)
        {
            // ToList enumerates here, inside Execute, so the caller reading Result gets a finished
            // list rather than a deferred sequence.
            monitor.Result = new FindSourceContainersResult { Result = monitor.Parameter.ProcessorExecutor.SourceContainers.ToList() };
        }

        public void Abandon()
        {
        }
    }
}
