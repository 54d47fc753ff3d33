/*
 * Declares what a source container gives a Job: its IDs and the sources it finds for a given
 * environment.
 */
using System;
using System.Collections.Generic;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataStream.Engine.Job.Interface;

namespace DataStream.Engine.Job.Processors.Interface
{
    /// <summary>
    /// Where a Job finds its sources.
    /// </summary>
    public interface ISourceContainer
    {
        Guid ID { get; }

        string ExternalID { get; }

        IEnumerable<ISourceDescriptor> FindSources(IJobEnvironment environment);
    }
}
