using WelmeLio.Core.TextTable.Storage.Shared.Interface;

namespace WelmeLio.Core.TextTable.Storage.DataStore.Interface.Internal
{
    /// <summary>
    /// Internal view of a data store, exposing the cell collection and the factory beside the
    /// public row and column access.
    /// </summary>
    interface IDataStoreInt : IStoreInt
    {
        IDataEntityFactory FactoryData { get; }
        IDataColumnCollection Columns { get; }
        IDataRowCollection Rows { get; }

        IDataCellCollection Cells { get; }
    }
}
