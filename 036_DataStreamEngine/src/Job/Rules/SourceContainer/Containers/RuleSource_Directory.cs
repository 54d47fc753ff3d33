using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DataApp.Shared.Engine.Exchange.Source.Descriptor;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataApp.Shared.Engine.FormatList;
using DataStream.Engine.Descriptor.Source;
using DataStream.Engine.Job.Interface;
using DataStream.Engine.Job.Rules.SourceContainer.Shared;
using DataStream.Engine.Job.Rules.SourceProfile.Shared;
using static WelmeLio.Core.Text.TextFile.TextFileEncoding;

namespace DataStream.Engine.Job.Rules.SourceContainer.Containers
{
    /// <summary>
    /// The files of a folder (ResolvedPath) that match FileFilter, in name order: those whose
    /// extension has a data profile, or all of them read through a text profile.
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
            foreach (string strFile in ListFiles())
            {
                DataProfile profile = environment.ResolveProfile(Path.GetExtension(strFile));
                if (profile != null)
                {
                    yield return new SourceDescriptorFile(strFile, profile);
                }
            }
        }

        /// <summary>
        /// A file without a data profile of its extension keeps the CSV one (for writing it
        /// without a format).
        /// </summary>
        public override IEnumerable<ISourceDescriptor> FindSources(IJobEnvironment environment, RuleProfile_Base profile)
        {
            if (!(profile is RuleProfile_Text profileText))
                yield break;

            foreach (string strFile in ListFiles())
            {
                DataProfile dataProfile = environment.ResolveProfile(Path.GetExtension(strFile)) ?? environment.ResolveProfile(".csv");
                EncodingSupported encoding = profileText.TextFile.Encoding ?? DetectFileEncoding(strFile, EncodingSupported.UTF8);
                SourceDescriptorFile source = new SourceDescriptorFile(strFile, dataProfile) { Encoding = CreateEncoding(encoding, true) ?? System.Text.Encoding.UTF8 };
                yield return new SourceDescriptorProfile(source, profileText);
            }
        }

        private IEnumerable<string> ListFiles()
        {
            return Directory.GetFiles(ResolvedPath, string.IsNullOrEmpty(FileFilter) ? "*.*" : FileFilter).OrderBy(file => file, StringComparer.OrdinalIgnoreCase);
        }
    }
}
