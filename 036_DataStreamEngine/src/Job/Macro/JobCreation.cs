using System.IO;
using DataStream.Engine.Job.Helper;
using DataStream.Engine.Job.Rules.SourceContainer.Containers;
using DataStream.Engine.Job.Rules.SourceContainer.Shared;

namespace DataStream.Engine.Job.Macro
{
    /// <summary>
    /// Starts new Jobs from what the user already has open. Each starts with nothing to undo: its
    /// source goes into a list before the Job owns it, which records no undo step.
    /// </summary>
    public static class JobCreation
    {
        /// <summary>
        /// A Job reading the one file: its folder, filtered to its name.
        /// </summary>
        public static JobRules FromFile(string fileName)
        {
            JobRules jobRules = JobRules.CreateNew();
            jobRules.SourceContainers = new JobRuleCollection<RuleSource_Base>
            {
                new RuleSource_Directory
                {
                    Name = Path.GetFileName(fileName),
                    DirectoryPath = Path.GetDirectoryName(Path.GetFullPath(fileName)),
                    FileFilter = Path.GetFileName(fileName)
                }
            };
            jobRules.ResetChanged();
            return jobRules;
        }

        /// <summary>
        /// A Job reading every file of the folder.
        /// </summary>
        public static JobRules FromDirectory(string folderName)
        {
            JobRules jobRules = JobRules.CreateNew();
            jobRules.SourceContainers = new JobRuleCollection<RuleSource_Base>
            {
                new RuleSource_Directory
                {
                    Name = Path.GetFileName(Path.GetFullPath(folderName).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)),
                    DirectoryPath = Path.GetFullPath(folderName),
                    FileFilter = "*.*"
                }
            };
            jobRules.ResetChanged();
            return jobRules;
        }
    }
}
