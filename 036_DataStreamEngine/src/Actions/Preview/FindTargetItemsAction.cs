/*
 * Finds the target descriptors that one source descriptor would produce in a chosen output format,
 * as an asynchronous worker action. Execute calls JobExecutor.FindTargets with both parameters and
 * stores the targets as a list on Result. Initialise sets the progress message, and Abandon does
 * nothing.
 */
using System.Collections.Generic;
using System.Linq;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataApp.Shared.Engine.Exchange.Target.Interface;
using DataStream.Engine.Job.Processors.Interface;
using DataStream.Engine.Job;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;

namespace DataStream.Engine.Actions.Preview
{
    public class FindTargetItemsParams
    {
        public JobExecutor ProcessorExecutor { get; set; }

        public ISourceDescriptor SourceDescriptor { get; set; }

        public IOutputFormat OutputFormat { get; set; }
    }

    public class FindTargetItemsResult
    {
        public ISourceDescriptor SourceDescriptor { get; set; }

        public List<ITargetDescriptor> Result { get; set; }
    }

    public class FindTargetItemsAction : IAsynAction<FindTargetItemsParams, FindTargetItemsResult>
    {
        public void Initialise(Monitor<FindTargetItemsParams, FindTargetItemsResult> monitor)
        {
            monitor.SetMessageTemplate("Finding targets");
        }

        public void Execute(Monitor<FindTargetItemsParams, FindTargetItemsResult> monitor)
        {
            // The source descriptor is copied into the result beside its targets, so whoever
            // handles the finished action can tell which source the list belongs to without
            // keeping the parameters.
            monitor.Result = new FindTargetItemsResult
            {
                SourceDescriptor = monitor.Parameter.SourceDescriptor,
                Result = monitor.Parameter.ProcessorExecutor.FindTargets(monitor.Parameter.SourceDescriptor, monitor.Parameter.OutputFormat).ToList()
            };
        }

        public void Abandon()
        {
        }
    }
}
