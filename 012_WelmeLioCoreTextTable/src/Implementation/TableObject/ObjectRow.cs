/*
 * Row type that ObjectTable's factory creates. Each constructor passes straight to DataRow, giving
 * an empty row, a row built from another IRowEx, or a row read from a BinaryReader.
 */
using System.IO;
using WelmeLio.Core.TextTable.Storage.DataStore.Interface;
using WelmeLio.Core.TextTable.Storage.DataStore.Storage;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;
using WelmeLio.Core.TextTable.Storage.Shared.Storage;

namespace WelmeLio.Core.TextTable.Implementation.TableObject
{
    public class ObjectRow : DataRow<DataColumn>
    {
        public ObjectRow(IDataStore dataStore)
            : base(dataStore)
        { }

        public ObjectRow(IDataStore dataStore, IRowEx row) : base(dataStore, row, false) { }

        public ObjectRow(IDataStore dataStore, BinaryReader binaryReader) : base(dataStore, binaryReader) { }


    }
}
