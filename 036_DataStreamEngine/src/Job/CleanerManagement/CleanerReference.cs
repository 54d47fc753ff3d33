using DataApp.Shared.Engine.DataClean;
using DataApp.Shared.Engine.DataClean.Interface;
using DataStream.Engine.Job.Constant;
using DataStream.Engine.Job.Rules;

namespace DataStream.Engine.Job.CleanerManagement
{
    /// <summary>
    /// A Cleaner used by a Job; only enabled ones are run.
    /// </summary>
    public abstract class CleanerReference : JobRule_Base, ICleanerReference
    {
        private bool _enabled = true;
        private bool _isDirty;

        public override JobClass JobClass => JobClass.CleanerReference;

        public bool Enabled { get => _enabled; set => SetAndNotify(ref _enabled, value); }

        /// <summary>
        /// Whether the reference leads to a Cleaner that can be run.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public abstract bool IsExecutable { get; }

        [System.Xml.Serialization.XmlIgnore]
        public abstract bool IsEmbedded { get; }

        [System.Xml.Serialization.XmlIgnore]
        public string CleanerFileName => this.FileName();

        public abstract DataCleanRules OpenCleaner();

        [System.Xml.Serialization.XmlIgnore]
        public bool IsDirty { get => _isDirty; set { if (_isDirty != value) { _isDirty = value; RaisePropertyChanged(); } } }

        /// <summary>
        /// The ID of the referenced cleaner, or null when it cannot be opened.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public System.Guid? CleanerID => IsExecutable ? OpenCleaner()?.ID : null;

        public bool CanOpen() => IsExecutable;

        public bool CanExecute() => IsExecutable;
    }
}
