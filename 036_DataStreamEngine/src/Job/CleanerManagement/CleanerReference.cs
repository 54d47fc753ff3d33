namespace DataStream.Engine.Job.CleanerManagement
{
    /// <summary>
    /// A Cleaner used by a Job; only enabled ones are run.
    /// </summary>
    public abstract class CleanerReference
    {
        public bool Enabled { get; set; } = true;
    }
}
