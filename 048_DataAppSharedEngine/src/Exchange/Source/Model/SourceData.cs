using WelmeLio.Core.TextTable.Implementation.TableRecord;

namespace DataApp.Shared.Engine.Exchange.Source.Model
{
    /// <summary>
    /// The row a source last read.
    /// </summary>
    public class SourceData
    {
        public RecordRow Row { get; set; }
    }
}
