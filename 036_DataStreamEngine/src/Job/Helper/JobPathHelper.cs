using System.IO;

namespace DataStream.Engine.Job
{
    public static class JobPathHelper
    {
        /// <summary>
        /// A rooted path as it is; a relative one taken from the Job's folder, or from the
        /// current folder for a Job not yet saved.
        /// </summary>
        public static string ResolvePath(JobRules jobRules, string path)
        {
            if (string.IsNullOrEmpty(path))
                return string.Empty;
            if (Path.IsPathRooted(path))
                return path;
            string basePath = string.IsNullOrEmpty(jobRules?.FilePath) ? Directory.GetCurrentDirectory() : jobRules.FilePath;
            return Path.GetFullPath(Path.Combine(basePath, path));
        }
    }
}
