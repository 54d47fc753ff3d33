/*
 * Finds the output formats that one output container offers, as an asynchronous worker action.
 * Execute passes TargetContainer to JobExecutor.FindFormats and stores the list on Result.
 * Initialise sets the progress message, and Abandon has no work to cancel.
 */
using System.Collections.Generic;
using System.Linq;
using DataStream.Engine.Job.Processors.Interface;
using DataStream.Engine.Job;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;

namespace DataStream.Engine.Actions.Preview
{
    public class FindTargetFormatsParams
    {
        public JobExecutor ProcessorExecutor { get; set; }

        public IOutputContainer TargetContainer { get; set; }
    }

    public class FindTargetFormatsResult
    {
        public List<IOutputFormat> Result { get; set; }
    }

    public class FindTargetFormatsAction : IAsynAction<FindTargetFormatsParams, FindTargetFormatsResult>
    {
        public void Initialise(Monitor<FindTargetFormatsParams, FindTargetFormatsResult> monitor)
        {
            monitor.SetMessageTemplate("Finding formats");
        }

        public void Execute(Monitor<FindTargetFormatsParams, FindTargetFormatsResult> monitor)
        {
            // ToList runs FindFormats to the end inside Execute.
            monitor.Result = new FindTargetFormatsResult { Result = monitor.Parameter.ProcessorExecutor.FindFormats(monitor.Parameter.TargetContainer).ToList() };
        }

        public void Abandon()
        {
        }
    }
}
