using System;

namespace DataStream.Engine.Job.Processors.Interface
{
    /// <summary>
    /// How the sources of a container (ContainerID) are read.
    /// </summary>
    public interface ISourceProfile
    {
        Guid ID { get; }

        Guid ContainerID { get; }

        string ExternalID { get; }
    }
}
