/*
 * Builds every source and target pair of a Job as an asynchronous worker action. Execute calls
 * JobExecutor.CreateDescriptors with no arguments and stores the returned list on Result.
 * Initialise sets the progress message, and Abandon does nothing.
 */
using System.Collections.Generic;
using DataApp.Shared.Engine.Exchange.Model;
using DataStream.Engine.Job;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;

namespace DataStream.Engine.Actions.Process
{
    public class CreateJobDescriptorsParams
    {
        public JobExecutor ProcessorExecutor { get; set; }
    }

    public class CreateJobDescriptorsResult
    {
        public List<DescriptorPair> DescriptorList { get; set; }
    }

    /// <summary>
    /// Finds the source and target pairs of a Job.
    /// </summary>
    public class CreateJobDescriptorsAction : IAsynAction<CreateJobDescriptorsParams, CreateJobDescriptorsResult>
    {
        public void Initialise(Monitor<CreateJobDescriptorsParams, CreateJobDescriptorsResult> monitor)
        {
            monitor.SetMessageTemplate("Discovering files");
        }

        public void Execute(Monitor<CreateJobDescriptorsParams, CreateJobDescriptorsResult> monitor)
        {
            // The list from CreateDescriptors is stored as returned, with no copy, so Result holds
            // the same list object.
            monitor.Result = new CreateJobDescriptorsResult
            {
                DescriptorList = monitor.Parameter.ProcessorExecutor.CreateDescriptors()
            };
        }

        public void Abandon()
        {
        }
    }
}
