/*
 * Builds source and target pairs for a chosen set of source descriptors, as an asynchronous worker
 * action. Execute passes the descriptors and the optional task limit to
 * JobExecutor.CreateDescriptors and stores the pairs on Result. Initialise sets the progress
 * message, and Abandon does nothing.
 */
using System.Collections.Generic;
using System.Linq;
using DataApp.Shared.Engine.Exchange.Model;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataStream.Engine.Job;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;

namespace DataStream.Engine.Actions.Process
{
    public class CreateSourceDescriptorsParams
    {
        public JobExecutor ProcessorExecutor { get; set; }

        public List<ISourceDescriptor> SourceDescriptors { get; set; }

        /// <summary>
        /// Passed on unchanged, null included; what a null limit means is up to CreateDescriptors.
        /// </summary>
        public int? MaximumTasks { get; set; }
    }

    public class CreateSourceDescriptorsResult
    {
        public List<DescriptorPair> DescriptorList { get; set; }
    }

    public class CreateSourceDescriptorsAction : IAsynAction<CreateSourceDescriptorsParams, CreateSourceDescriptorsResult>
    {
        public void Initialise(Monitor<CreateSourceDescriptorsParams, CreateSourceDescriptorsResult> monitor)
        {
            monitor.SetMessageTemplate("Creating tasks");
        }

        public void Execute(Monitor<CreateSourceDescriptorsParams, CreateSourceDescriptorsResult> monitor)
        {
            // Unlike CreateJobDescriptorsAction, this uses the overload that takes a given
            // descriptor list and limit rather than the Job's own sources.
            monitor.Result = new CreateSourceDescriptorsResult { DescriptorList = monitor.Parameter.ProcessorExecutor.CreateDescriptors(monitor.Parameter.SourceDescriptors, monitor.Parameter.MaximumTasks) };
        }

        public void Abandon()
        {
        }
    }
}
