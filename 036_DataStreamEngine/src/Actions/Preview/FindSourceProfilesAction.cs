/*
 * Lists the source profiles of one source container as an asynchronous worker action. Execute
 * hands the SourceContainer parameter to JobExecutor.FindProfiles and stores the answer as a list
 * on Result. Initialise only sets the progress message, and Abandon does nothing.
 */
using System.Collections.Generic;
using System.Linq;
using DataStream.Engine.Job.Processors.Interface;
using DataStream.Engine.Job;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;

namespace DataStream.Engine.Actions.Preview
{
    public class FindSourceProfilesParams
    {
        public JobExecutor ProcessorExecutor { get; set; }

        public ISourceContainer SourceContainer { get; set; }
    }

    public class FindSourceProfilesResult
    {
        public List<ISourceProfile> Result { get; set; }
    }

    public class FindSourceProfilesAction : IAsynAction<FindSourceProfilesParams, FindSourceProfilesResult>
    {
        public void Initialise(Monitor<FindSourceProfilesParams, FindSourceProfilesResult> monitor)
        {
            monitor.SetMessageTemplate("Finding profiles");
        }

        public void Execute(Monitor<FindSourceProfilesParams, FindSourceProfilesResult> monitor)
        {
            // ToList makes FindProfiles do all its work while the action runs, not later when
            // Result is read.
            monitor.Result = new FindSourceProfilesResult { Result = monitor.Parameter.ProcessorExecutor.FindProfiles(monitor.Parameter.SourceContainer).ToList() };
        }

        public void Abandon()
        {
        }
    }
}
