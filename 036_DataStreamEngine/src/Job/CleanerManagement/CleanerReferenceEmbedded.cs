using DataApp.Shared.Engine.DataClean;

namespace DataStream.Engine.Job.CleanerManagement
{
    /// <summary>
    /// A Cleaner saved inside the Job file.
    /// </summary>
    public class CleanerReferenceEmbedded : CleanerReference
    {
        private DataCleanRules _cleaner = new DataCleanRules();

        public DataCleanRules Cleaner { get => _cleaner; set => SetAndNotify(ref _cleaner, value); }

        public override bool IsExecutable => Cleaner != null;

        public override bool IsEmbedded => true;

        public override DataCleanRules OpenCleaner() => Cleaner;

        public DataCleanRules Open()
        {
            return Cleaner;
        }
    }
}
