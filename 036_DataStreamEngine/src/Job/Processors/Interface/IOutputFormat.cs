using System;

namespace DataStream.Engine.Job.Processors.Interface
{
    /// <summary>
    /// How the targets of a container (ContainerID) are written.
    /// </summary>
    public interface IOutputFormat
    {
        Guid ID { get; }

        Guid ContainerID { get; }

        string ExternalID { get; }
    }
}
