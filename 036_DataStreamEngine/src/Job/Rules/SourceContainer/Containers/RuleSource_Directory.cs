using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DataApp.Shared.Engine.Exchange.Source.Descriptor;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataApp.Shared.Engine.FormatList;
using DataStream.Engine.Job.Interface;

namespace DataStream.Engine.Job.Rules.SourceContainer.Containers
{
    /// <summary>
    /// The files of a folder that match FileFilter and whose extension has a data profile,
    /// in name order.
    /// </summary>
    public class RuleSource_Directory : RuleSource_Base
    {
        public string DirectoryPath { get; set; } = string.Empty;

        public string FileFilter { get; set; } = "*.*";

        public bool IncludeSubDirectories { get; set; } = false;

        public override IEnumerable<ISourceDescriptor> FindSources(IJobEnvironment environment)
        {
            string strDirectory = Path.GetFullPath(DirectoryPath);
            SearchOption searchOption = IncludeSubDirectories ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;

            foreach (string strFile in Directory.GetFiles(strDirectory, string.IsNullOrEmpty(FileFilter) ? "*.*" : FileFilter, searchOption).OrderBy(file => file, StringComparer.OrdinalIgnoreCase))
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
