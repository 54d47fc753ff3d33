using DataApp.Shared.Engine.FormatList;
using WelmeLio.Core.TextTable.Implementation.TableRecord;

namespace DataApp.Shared.Engine.Exchange.Source.Interface
{
    /// <summary>
    /// One readable item of a source: Name is the item (file name), Location where it is found.
    /// </summary>
    public interface ISourceDescriptor
    {
        string Name { get; }

        string Location { get; }

        DataProfile Profile { get; }

        RecordTable ReadTable();
    }
}
