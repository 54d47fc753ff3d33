using System;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataApp.Shared.Engine.Exchange.Target.Interface;

namespace DataStream.Engine.Job.Processors.Interface
{
    /// <summary>
    /// Where a Job writes the processed sources; one target for each source.
    /// </summary>
    public interface IOutputContainer
    {
        Guid ID { get; }

        string ExternalID { get; }

        ITargetDescriptor CreateTarget(ISourceDescriptor source);
    }
}
