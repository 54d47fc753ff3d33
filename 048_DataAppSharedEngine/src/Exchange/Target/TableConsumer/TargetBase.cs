/*
 * Holds the group name, value bag and log target shared by the writers a target descriptor
 * creates. Open, WriteRow and Close are left to each derived class. A caller opens the writer with
 * the schema, writes each row, then closes it once, saying whether all rows were written.
 */
using DataApp.Shared.Engine.Exchange.Target.Interface;
using WelmeLio.Core.Architecture.Logging.Interface;
using WelmeLio.Core.Text.Serialisation.Collections.ValueBag;
using WelmeLio.Core.TextTable.Implementation.TableRecord;
using WelmeLio.Core.TextTable.Storage.Shared.Storage;

namespace DataApp.Shared.Engine.Exchange.Target.TableConsumer
{
    /// <summary>
    /// Base of the writers a target descriptor creates: the group written, its values and the log.
    /// </summary>
    public abstract class TargetBase : ITarget
    {
        /// <summary>
        /// Any of these values may be null; they are stored as given, with no checks here.
        /// </summary>
        protected TargetBase(string groupName, NameValueBagObject valueBag, ILogTarget logTarget)
        {
            GroupName = groupName;
            ValueBag = valueBag;
            LogTarget = logTarget;
        }

        public string GroupName { get; }

        public NameValueBagObject ValueBag { get; }

        public ILogTarget LogTarget { get; }

        public abstract void Open(DataColumnCollection<DataColumn> destSchema);

        public abstract void WriteRow(DataColumnCollection<DataColumn> destSchema, RecordRow dataRow);

        public abstract void Close(DataColumnCollection<DataColumn> destSchema, bool bSuccessful);
    }
}
