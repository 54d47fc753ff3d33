using System;
using DataApp.Shared.Engine.DataClean;
using WelmeLio.Core.Text.Serialisation.JSON;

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

        /// <summary>
        /// A copy holding its own Cleaner, with its own ID (as read, unchanged).
        /// </summary>
        public override object Clone()
        {
            CleanerReferenceEmbedded clone = (CleanerReferenceEmbedded)base.Clone();
            if (Cleaner != null)
            {
                clone._cleaner = JSON.Decode<DataCleanRules>(JSON.Encode(Cleaner));
                clone._cleaner.ID = Guid.NewGuid();
                clone._cleaner.ResetChanged();
            }
            return clone;
        }
    }
}
