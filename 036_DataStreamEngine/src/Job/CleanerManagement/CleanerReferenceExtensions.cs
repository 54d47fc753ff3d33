namespace DataStream.Engine.Job.CleanerManagement
{
    public static class CleanerReferenceExtensions
    {
        /// <summary>
        /// The file of an external Cleaner, or of the Job holding an embedded one.
        /// </summary>
        public static string FileName(this CleanerReference cleanerReference)
        {
            if (cleanerReference is CleanerReferenceExternal external)
                return external.ResolvedFileName;
            return (cleanerReference?.GetRootElement() as JobRules)?.FileName;
        }
    }
}
