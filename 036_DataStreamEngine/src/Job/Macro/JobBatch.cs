using System.IO;
using System.Text;

namespace DataStream.Engine.Job.Macro
{
    /// <summary>
    /// Batch files that run a saved Job with the console program.
    /// </summary>
    public static class JobBatch
    {
        private const string CommandExeName = "DataStream.Command.exe";

        /// <summary>
        /// Writes "&lt;job&gt;.bat" beside the Job and returns its path. With run false the command
        /// is written as a remark, to be edited before use.
        /// </summary>
        public static string MakeBatchFile(JobRules jobRules, string exeDirectory, bool run)
        {
            string jobFile = Path.GetFullPath(jobRules.FileName);
            string batchFile = Path.ChangeExtension(jobFile, ".bat");
            string command = $"\"{Path.Combine(exeDirectory, CommandExeName)}\" \"{jobFile}\"";

            StringBuilder sbBatch = new StringBuilder();
            sbBatch.AppendLine("@ECHO OFF");
            sbBatch.AppendLine(run ? command : "REM " + command);
            File.WriteAllText(batchFile, sbBatch.ToString(), Encoding.ASCII);
            return batchFile;
        }
    }
}
