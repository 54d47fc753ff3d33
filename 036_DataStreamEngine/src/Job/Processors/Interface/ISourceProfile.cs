namespace DataStream.Engine.Job.Processors.Interface
{
    /// <summary>
    /// How the sources of a container are read.
    /// </summary>
    public interface ISourceProfile
    {
        string ExternalID { get; }
    }
}
