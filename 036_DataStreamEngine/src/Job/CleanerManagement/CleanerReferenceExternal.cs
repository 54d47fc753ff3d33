namespace DataStream.Engine.Job.CleanerManagement
{
    /// <summary>
    /// A Cleaner in its own file, named by path or file name.
    /// </summary>
    public class CleanerReferenceExternal : CleanerReference
    {
        public string FileName { get; set; } = string.Empty;
    }
}
