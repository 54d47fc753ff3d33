using System;
using System.IO;
using System.Linq;
using DataApp.Shared.Engine.Exchange.LoggerDescriptor.Interface;
using DataApp.Shared.Engine.Exchange.Shaper.Interface;
using DataApp.Shared.Engine.Exchange.Target.Interface;
using DataApp.Shared.Engine.Exchange.Target.TableConsumer;
using WelmeLio.Core.Architecture.Logging.Interface;
using WelmeLio.Core.Text.Serialisation.Collections.ValueBag;
using WelmeLio.Core.TextTable.Implementation.TableRecord;

namespace DataStream.Engine.Descriptor.Target
{
    /// <summary>
    /// A target written in an output format of a Job: its shaper's groups are written as targets
    /// named with the group after the target's name (before its extension), and each target
    /// written is logged by the format's logger.
    /// </summary>
    public abstract class TargetDescriptorFormat : ITargetDescriptor
    {
        protected TargetDescriptorFormat(string name, string locationName, ITargetNamer shaper, ILoggerDescriptor logger)
        {
            Name = name;
            LocationName = locationName;
            Shaper = shaper;
            Logger = logger;
        }

        public string Name { get; }

        public virtual string Location => Path.Combine(LocationName, Name);

        public string LocationName { get; }

        public ITargetInstanceDescriptor Profile => null;

        public abstract bool SupportPreview { get; }

        public ITargetNamer Shaper { get; }

        public ILoggerDescriptor Logger { get; }

        /// <summary>
        /// The name of a group's target; characters a file name can't hold become '_'.
        /// </summary>
        public string GroupTargetName(string groupName)
        {
            if (string.IsNullOrEmpty(groupName))
                return Name;
            string strGroup = new string(groupName.Select(character => Path.GetInvalidFileNameChars().Contains(character) ? '_' : character).ToArray());
            return Path.GetFileNameWithoutExtension(Name) + strGroup + Path.GetExtension(Name);
        }

        public ITarget CreateTarget(string groupName, NameValueBagObject valueBag, ILogTarget logTarget)
        {
            string targetName = GroupTargetName(groupName);
            Action<RecordTable, TextWriter> writeText = SupportPreview ? WriteText : null;
            return new TargetTableBuffer(table =>
            {
                WriteTable(targetName, table);
                Logger?.WriteLog(targetName);
            }, writeText, groupName, valueBag, logTarget);
        }

        protected abstract void WriteTable(string targetName, RecordTable table);

        /// <summary>
        /// The text a target that supports preview would write.
        /// </summary>
        protected virtual void WriteText(RecordTable table, TextWriter textWriter)
        {
        }
    }
}
