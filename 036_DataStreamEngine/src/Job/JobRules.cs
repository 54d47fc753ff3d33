using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using DataStream.Engine.Job.CleanerManagement;
using DataStream.Engine.Job.Interface;
using DataStream.Engine.Job.Rules;
using WelmeLio.Core.Text.Serialisation.JSON;

namespace DataStream.Engine.Job
{
    /// <summary>
    /// A saved Job: its sources, outputs and the Cleaners applied on the way. Stored as JSON.
    /// </summary>
    public class JobRules
    {
        public List<CleanerReference> CleanerReferences { get; set; } = new List<CleanerReference>();

        public List<RuleSource_Base> SourceContainers { get; set; } = new List<RuleSource_Base>();

        public List<RuleOutput_Base> OutputContainers { get; set; } = new List<RuleOutput_Base>();

        public List<RuleShaper_Base> OutputShapers { get; set; } = new List<RuleShaper_Base>();

        public List<RuleLogger_Base> OutputLoggers { get; set; } = new List<RuleLogger_Base>();

        /// <summary>
        /// The path the Job was opened from.
        /// </summary>
        [XmlIgnore]
        public string FileName { get; set; }

        /// <summary>
        /// The folder of the Job file.
        /// </summary>
        [XmlIgnore]
        public string FilePath => string.IsNullOrEmpty(FileName) ? string.Empty : Path.GetDirectoryName(Path.GetFullPath(FileName));

        public static JobRules FromFile(string fileName)
        {
            JobRules jobRules = JSON.Decode<JobRules>(File.ReadAllText(fileName, Encoding.UTF8));
            jobRules.FileName = fileName;
            return jobRules;
        }

        public IEnumerable<JobRule_Base> AllRules()
        {
            return SourceContainers.Cast<JobRule_Base>()
                .Concat(OutputContainers)
                .Concat(OutputShapers)
                .Concat(OutputLoggers);
        }

        public JobExecutor CreateExecutor(IJobEnvironment environment)
        {
            return new JobExecutor(this, environment);
        }
    }
}
