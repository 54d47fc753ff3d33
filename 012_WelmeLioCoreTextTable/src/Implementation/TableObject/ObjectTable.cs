/*
 * Binds the generic DataStore to concrete types, making ObjectTable a DataStore of DataColumn and
 * ObjectRow. Every constructor gives the base a new private StageFactory. The base store asks that
 * factory whenever it needs a column or row, so new, copied and binary-loaded entities all come
 * out as DataColumn and ObjectRow.
 */
using System.IO;
using WelmeLio.Core.TextTable.Storage.DataStore.Interface;
using WelmeLio.Core.TextTable.Storage.DataStore.Storage;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;
using WelmeLio.Core.TextTable.Storage.Shared.Storage;

namespace WelmeLio.Core.TextTable.Implementation.TableObject
{
    public class ObjectTable : DataStore<DataColumn, ObjectRow>
    {
        #region Constructors

        public ObjectTable()
            : base(new StageFactory())
        { }

        public ObjectTable(int intColumnCount)
            : base(intColumnCount, new StageFactory())
        { }

        public ObjectTable(DataColumnCollection<DataColumn> ccCopy)
            : base(ccCopy, new StageFactory())
        { }
        #endregion Constructors

        #region Stage Factory
        /// <summary>
        /// Creates columns and rows in the three forms the store uses: empty, copied from an
        /// existing entity, or read from the reader's current position.
        /// </summary>
        private class StageFactory : IDataEntityFactory
        {
            #region IEntityFactory Members

            public IDataColumn CreateColumn(IDataColumnCollection columnsOwner)
            {
                return new DataColumn(columnsOwner);
            }

            public IDataColumn CreateColumn(IDataColumnCollection columnsOwner, IColumnEx column)
            {
                return new DataColumn(columnsOwner, column, false);
            }

            public IDataColumn CreateColumn(IDataColumnCollection columnsOwner, BinaryReader binaryReader)
            {
                return new DataColumn(columnsOwner, binaryReader);
            }

            public IDataRow CreateRow(IDataStore dataStore)
            {
                return new ObjectRow(dataStore);
            }

            public IDataRow CreateRow(IDataStore dataStore, IRowEx rowCopy)
            {
                return new ObjectRow(dataStore, rowCopy);
            }

            public IDataRow CreateRow(IDataStore dataStore, BinaryReader binaryReader)
            {
                return new ObjectRow(dataStore, binaryReader);
            }

            #endregion
        }
        #endregion Stage Factory

    }
}
