using DataApp.Shared.Engine.FormatList;
using WelmeLio.Core.TextTable.Implementation.TableRecord;

namespace DataApp.Shared.Engine.Exchange.Source.Interface
{
    public interface ISourceDescriptor
    {
        string Name { get; }

        string Location { get; }

        DataProfile Profile { get; }

        /// <summary>
        /// How the source is read (its profile), or null.
        /// </summary>
        ISourceInstanceDescriptor Instance { get; }

        RecordTable ReadTable();
    }
}
