namespace WelmeLio.Core.TextTable.Storage.Shared.Interface
{
    /// <summary>
    /// Internal view shared by the stores: the ID source and the factory their collections use.
    /// </summary>
    interface IStoreInt
    {
        IDFactory IDFactory { get; }
        IEntityFactory Factory { get; }
    }
}
