namespace DataStream.Engine.Job.Interface
{
    /// <summary>
    /// A rule of a Job; ExternalID names it for variables ("ExternalID.Name").
    /// </summary>
    public interface IJobRule
    {
        string ExternalID { get; }
    }
}
