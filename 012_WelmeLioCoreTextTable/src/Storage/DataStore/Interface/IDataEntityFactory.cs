using System.IO;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;

namespace WelmeLio.Core.TextTable.Storage.DataStore.Interface
{
    /// <summary>
    /// Creates the columns and the rows of a data store.
    /// </summary>
    public interface IDataEntityFactory : IEntityFactory
    {
        IDataRow CreateRow(IDataStore dataStore);
        IDataRow CreateRow(IDataStore dataStore, IRowEx rowCopy);
        IDataRow CreateRow(IDataStore dataStore, BinaryReader binaryReader);
    }
}
