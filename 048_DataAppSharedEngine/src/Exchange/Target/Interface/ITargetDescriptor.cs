using WelmeLio.Core.TextTable.Implementation.TableRecord;

namespace DataApp.Shared.Engine.Exchange.Target.Interface
{
    /// <summary>
    /// Where one processed source is written. Location identifies the target (a file path,
    /// a table); LocationName is its container for display.
    /// </summary>
    public interface ITargetDescriptor
    {
        string Name { get; }

        string Location { get; }

        string LocationName { get; }

        void WriteTable(RecordTable table);
    }
}
