using System.IO;

namespace DataStream.Engine.Job.CleanerManagement
{
    /// <summary>
    /// A Cleaner in its own file, named by path or file name.
    /// </summary>
    public class CleanerReferenceExternal : CleanerReference
    {
        private string _fileName = string.Empty;

        public string FileName { get => _fileName; set { if (SetAndNotify(ref _fileName, value)) RaisePropertyChanged(nameof(ResolvedFileName)); } }

        /// <summary>
        /// The folder of the Cleaner file, a relative name taken from the Job's folder.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string ResolvedPath
        {
            get
            {
                string filePath = JobPathHelper.ResolvePath(GetRootElement() as JobRules, FileName);
                return string.IsNullOrEmpty(filePath) ? string.Empty : Path.GetDirectoryName(filePath);
            }
        }

        /// <summary>
        /// The Cleaner file itself, a relative name taken from the Job's folder.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string ResolvedFileName => JobPathHelper.ResolvePath(GetRootElement() as JobRules, FileName);

        public override bool IsExecutable => File.Exists(ResolvedFileName);

        public override bool IsEmbedded => false;

        public override DataApp.Shared.Engine.DataClean.DataCleanRules OpenCleaner() => DataApp.Shared.Engine.DataClean.DataCleanRules.FromFile(ResolvedFileName);
    }
}
