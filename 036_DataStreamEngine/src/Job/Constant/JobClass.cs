namespace DataStream.Engine.Job.Constant
{
    /// <summary>
    /// The steps of a Job, in processing order; Null marks no step.
    /// </summary>
    public enum JobClass
    {
        Null,
        Cleaner,
        Source,
        Profile,
        Output,
        Format,
        Shaper,
        Logger
    }
}
