using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DataApp.Shared.Engine.Exchange.Source.Descriptor;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataApp.Shared.Engine.FormatList;
using DataStream.Engine.Job.Interface;
using DataStream.Engine.Job.Rules.SourceContainer.Shared;

namespace DataStream.Engine.Job.Rules.SourceContainer.Containers
{
    /// <summary>
    /// The files of a folder that match FileFilter and whose extension has a data profile,
    /// in name order.
    /// </summary>
    public class RuleSource_Directory : RuleSource_Base
    {
        private string _directoryPath = string.Empty;
        private string _fileFilter = "*.*";

        public string DirectoryPath { get => _directoryPath; set { if (SetAndNotify(ref _directoryPath, value)) RaisePropertyChanged(nameof(ResolvedPath)); } }

        public string FileFilter { get => _fileFilter; set => SetAndNotify(ref _fileFilter, value); }

        /// <summary>
        /// DirectoryPath, with a relative path taken from the Job's folder.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string ResolvedPath => JobPathHelper.ResolvePath(GetRootElement() as JobRules, DirectoryPath);

        public override IEnumerable<ISourceDescriptor> FindSources(IJobEnvironment environment)
        {
            string strDirectory = Path.GetFullPath(DirectoryPath);
            foreach (string strFile in Directory.GetFiles(strDirectory, string.IsNullOrEmpty(FileFilter) ? "*.*" : FileFilter).OrderBy(file => file, StringComparer.OrdinalIgnoreCase))
            {
                DataProfile profile = environment.ResolveProfile(Path.GetExtension(strFile));
                if (profile != null)
                {
                    yield return new SourceDescriptorFile(strFile, profile);
                }
            }
        }
    }
}
