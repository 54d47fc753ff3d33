using System;
using System.Xml.Serialization;
using DataStream.Engine.Job.Constant;
using DataStream.Engine.Job.Processors.Interface;

namespace DataStream.Engine.Job.Rules.OutputFormat.Shared
{
    /// <summary>
    /// How the targets of one output container (ContainerID) are written, optionally split by a
    /// shaper and logged by a logger.
    /// </summary>
    public abstract class RuleFormat_Base : JobRule_Base, IOutputFormat
    {
        private Guid _containerID = Guid.Empty;
        private Guid? _shaperID;
        private Guid? _loggerID;

        public override JobClass JobClass => JobClass.OutputFormat;

        public Guid ContainerID { get => _containerID; set => SetAndNotify(ref _containerID, value); }

        public Guid? ShaperID { get => _shaperID; set => SetAndNotify(ref _shaperID, value); }

        public Guid? LoggerID { get => _loggerID; set => SetAndNotify(ref _loggerID, value); }

        /// <summary>
        /// The extension of the files written in the format, empty for a format that writes no
        /// file.
        /// </summary>
        [XmlIgnore]
        public abstract string Extension { get; }
    }
}
