/*
 * Lists a Job's output containers as an asynchronous worker action. Initialise sets the progress
 * message, Execute copies JobExecutor.OutputContainers into a list on the monitor's Result, and
 * Abandon does nothing. Execute needs the ProcessorExecutor parameter.
 */
using System.Collections.Generic;
using System.Linq;
using DataStream.Engine.Job.Processors.Interface;
using DataStream.Engine.Job;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;

namespace DataStream.Engine.Actions.Preview
{
    public class FindTargetContainersParams
    {
        public JobExecutor ProcessorExecutor { get; set; }
    }

    public class FindTargetContainersResult
    {
        public List<IOutputContainer> Result { get; set; }
    }

    public class FindTargetContainersAction : IAsynAction<FindTargetContainersParams, FindTargetContainersResult>
    {
        public void Initialise(Monitor<FindTargetContainersParams, FindTargetContainersResult> monitor)
        {
            monitor.SetMessageTemplate("Finding outputs");
        }

        public void Execute(Monitor<FindTargetContainersParams, FindTargetContainersResult> monitor)
        {
            // ToList takes the containers into a list now, so Result does not depend on
            // enumerating later.
            monitor.Result = new FindTargetContainersResult { Result = monitor.Parameter.ProcessorExecutor.OutputContainers.ToList() };
        }

        public void Abandon()
        {
        }
    }
}
