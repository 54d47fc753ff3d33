using WelmeLio.Core.TextTable.Implementation.TableRecord;
using WelmeLio.Core.TextTable.Storage.Shared.Storage;

namespace DataApp.Shared.Engine.Exchange.Target.Interface
{
    /// <summary>
    /// One write of a target: opened with the column schema, given the rows, then closed.
    /// </summary>
    public interface ITarget
    {
        void Open(DataColumnCollection<DataColumn> destSchema);

        void WriteRow(DataColumnCollection<DataColumn> destSchema, RecordRow dataRow);

        void Close(DataColumnCollection<DataColumn> destSchema, bool bSuccessful);
    }
}
