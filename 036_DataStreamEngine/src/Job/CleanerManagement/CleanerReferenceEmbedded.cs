using DataApp.Shared.Engine.DataClean;

namespace DataStream.Engine.Job.CleanerManagement
{
    /// <summary>
    /// A Cleaner saved inside the Job file.
    /// </summary>
    public class CleanerReferenceEmbedded : CleanerReference
    {
        public DataCleanRules Cleaner { get; set; } = new DataCleanRules();

        public DataCleanRules Open()
        {
            return Cleaner;
        }
    }
}
