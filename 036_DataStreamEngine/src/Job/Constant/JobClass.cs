namespace DataStream.Engine.Job.Constant
{
    /// <summary>
    /// The steps of a Job; Null marks no step.
    /// </summary>
    public enum JobClass
    {
        Null,
        CleanerReference,
        SourceContainer,
        SourceFormat,
        OutputContainer,
        OutputFormat,
        OutputShaper,
        OutputLogger
    }
}
