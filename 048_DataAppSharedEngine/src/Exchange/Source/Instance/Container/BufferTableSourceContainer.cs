using WelmeLio.Core.TextTable.Implementation.TableRecord;

namespace DataApp.Shared.Engine.Exchange.Source.Instance.Container
{
    /// <summary>
    /// Holds a table already loaded, to be read again as a source.
    /// </summary>
    public class BufferTableSourceContainer
    {
        public RecordTable BufferTable { get; set; }
    }
}
