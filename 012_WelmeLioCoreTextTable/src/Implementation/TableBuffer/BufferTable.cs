/*
 * A DataStore table whose rows are BufferRow and whose columns are the shared DataColumn. It
 * supplies a factory that the base store calls whenever it creates columns or rows, whether new,
 * copied from another column or row, or read from a BinaryReader. Each constructor hands the base
 * a new factory together with its optional column count or column collection to copy.
 */
using WelmeLio.Core.TextTable.Storage.DataStore.Storage;
using WelmeLio.Core.TextTable.Storage.Shared.Storage;
using System.IO;

namespace WelmeLio.Core.TextTable.Implementation.TableBuffer
{
  public class BufferTable : DataStore<DataColumn, BufferRow>
  {
    /// <summary>
    /// The three CreateColumn overloads return DataColumn and the three CreateRow overloads return
    /// BufferRow, so every row this store creates is a BufferRow bound to the given store.
    /// </summary>
    internal class BufferFactory : Storage.DataStore.Interface.IDataEntityFactory
    {
      public Storage.Shared.Interface.IDataColumn CreateColumn(Storage.Shared.Interface.IDataColumnCollection columnsOwner)
      {
        return new Storage.Shared.Storage.DataColumn(columnsOwner);
      }

      public Storage.Shared.Interface.IDataColumn CreateColumn(Storage.Shared.Interface.IDataColumnCollection columnsOwner, Storage.Shared.Interface.IColumnEx column)
      {
        // When a column is copied, false is always passed to DataColumn along with the source
        // column.
        return new Storage.Shared.Storage.DataColumn(columnsOwner, column, false);
      }

      public Storage.Shared.Interface.IDataColumn CreateColumn(Storage.Shared.Interface.IDataColumnCollection columnsOwner, BinaryReader binaryReader)
      {
        return new Storage.Shared.Storage.DataColumn(columnsOwner, binaryReader);
      }

      public Storage.DataStore.Interface.IDataRow CreateRow(Storage.DataStore.Interface.IDataStore dataStore)
      {
        return new BufferRow(dataStore);
      }

      public Storage.DataStore.Interface.IDataRow CreateRow(Storage.DataStore.Interface.IDataStore dataStore, Storage.Shared.Interface.IRowEx rowCopy)
      {
        return new BufferRow(dataStore, rowCopy);
      }

      public Storage.DataStore.Interface.IDataRow CreateRow(Storage.DataStore.Interface.IDataStore dataStore, BinaryReader binaryReader)
      {
        return new BufferRow(dataStore, binaryReader);
      }
    }

    public BufferTable() : base(new BufferFactory())
    {
    }

    public BufferTable(int intColumnCount) : base(intColumnCount, new BufferFactory())
    {
    }

    public BufferTable(DataColumnCollection<DataColumn> ccCopy) : base(ccCopy, new BufferFactory())
    {
    }
  }
}
