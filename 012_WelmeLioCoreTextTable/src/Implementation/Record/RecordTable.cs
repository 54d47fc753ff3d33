/*
 * A data store of plain DataColumn columns and RecordRow rows. Its private factory tells the base
 * store how to build columns and rows, whether new, copied from another row or read from a binary
 * stream.
 */
using System.IO;
using WelmeLio.Core.TextTable.Storage.DataStore.Interface;
using WelmeLio.Core.TextTable.Storage.DataStore.Storage;

namespace WelmeLio.Core.TextTable.Implementation.Record
{
    public class RecordTable : DataStore<DataColumn, RecordRow>
    {
        #region Constructors
        public RecordTable()
        : base(new StageFactory())
        {
        }

        public RecordTable(int intColumnCount)
        : base(intColumnCount, new StageFactory())
        {
        }

        public RecordTable(DataColumnCollection<DataColumn> ccCopy)
        : base(ccCopy, new StageFactory())
        {
        }

        #endregion
        #region StageFactory
        /// <summary>
        /// Every row the store creates through this factory is a RecordRow, and every column read
        /// from binary is a DataColumn.
        /// </summary>
        private class StageFactory : IDataEntityFactory
        {
            #region IDataEntityFactory Members
            public IDataColumn CreateColumn(BinaryReader binaryReader)
            {
                return new DataColumn(binaryReader);
            }

            public IDataRow CreateRow()
            {
                return new RecordRow();
            }

            public IDataRow CreateRow(IDataRow rowCopy)
            {
                return new RecordRow(rowCopy);
            }

            public IDataRow CreateRow(BinaryReader binaryReader)
            {
                return new RecordRow(binaryReader);
            }
            #endregion
        }

        #endregion
    }
}
