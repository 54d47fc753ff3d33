/*
 * Row type for record tables that only adds constructors passing through to DataRow: empty,
 * copying an existing row, or reading one from a binary stream.
 */
using System.IO;

using WelmeLio.Core.TextTable.Storage.DataStore.Interface;
using WelmeLio.Core.TextTable.Storage.DataStore.Storage;

namespace WelmeLio.Core.TextTable.Implementation.Record
{
    public class RecordRow : DataRow<DataColumn>
    {
        #region Constructors
        public RecordRow(IDataRow row)
        : base(row, false)
        {
        }

        public RecordRow()
        {
        }

        public RecordRow( BinaryReader binaryReader)
        : base(binaryReader)
        {
        }

        #endregion

    }
}
