namespace DataStream.Engine.Job.Processors.Interface
{
    /// <summary>
    /// How the targets of a container are written.
    /// </summary>
    public interface IOutputFormat
    {
        string ExternalID { get; }
    }
}
