/*
 * Row type for the buffer table that adds nothing of its own. Each of its three constructors hands
 * off to DataRow, giving an empty row, a row built from another IRowEx, or a row read from a
 * BinaryReader.
 */
using WelmeLio.Core.TextTable.Storage.DataStore.Interface;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;
using WelmeLio.Core.TextTable.Storage.Shared.Storage;
using WelmeLio.Core.TextTable.Storage.DataStore.Storage;
using System.IO;

namespace WelmeLio.Core.TextTable.Implementation.TableBuffer
{
    public class BufferRow : DataRow<DataColumn>
    {
        public BufferRow(IDataStore dataStore) : base(dataStore) { }
        public BufferRow(IDataStore dataStore, IRowEx row) : base(dataStore, row, false) { }
        public BufferRow(IDataStore dataStore, BinaryReader binaryReader) : base(dataStore, binaryReader) { }
    }
}
