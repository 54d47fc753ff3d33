using DataStream.Engine.Job.Constant;
using DataStream.Engine.Job.Rules;

namespace DataStream.Engine.Job.CleanerManagement
{
    /// <summary>
    /// A Cleaner used by a Job; only enabled ones are run.
    /// </summary>
    public abstract class CleanerReference : JobRule_Base
    {
        private bool _enabled = true;

        public override JobClass JobClass => JobClass.CleanerReference;

        public bool Enabled { get => _enabled; set => SetAndNotify(ref _enabled, value); }

        /// <summary>
        /// Whether the reference leads to a Cleaner that can be run.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public abstract bool IsExecutable { get; }

        public bool CanOpen() => IsExecutable;

        public bool CanExecute() => IsExecutable;
    }
}
