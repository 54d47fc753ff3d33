/*
 * Carries the request and the result of a resource update task. The message names a source folder,
 * the profile and command files in it, their last known hashes and merge modes, and a target
 * folder. The reply gives the written update paths, modes and current hashes.
 */
using DataApp.Shared.Engine.Constant;

namespace DataCompare.WPFGUI.Tasks
{
    public class ResourceUpdateMessage
    {
        public string SourcePath { get; set; }

        public string ProfileName { get; set; }

        public ImportMergeMode ProfileMode { get; set; }

        /// <summary>
        /// Compared with the source file's current hash, so an unchanged file produces no update.
        /// </summary>
        public string ProfileLastHash { get; set; }

        public string CommandName { get; set; }

        public ImportMergeMode CommandMode { get; set; }

        public string CommandLastHash { get; set; }

        public string TargetPath { get; set; }
    }

    public class ResourceUpdateReply
    {
        /// <summary>
        /// Stays empty unless an updated profile file was written.
        /// </summary>
        public string ProfileUpdate { get; set; }

        public ImportMergeMode ProfileMode { get; set; }

        public string ProfileHash { get; set; }

        public string CommandUpdate { get; set; }

        public ImportMergeMode CommandMode { get; set; }

        public string CommandHash { get; set; }
    }
}
