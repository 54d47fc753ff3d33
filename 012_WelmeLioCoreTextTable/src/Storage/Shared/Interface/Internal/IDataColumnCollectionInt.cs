namespace WelmeLio.Core.TextTable.Storage.Shared.Interface.Internal
{
    /// <summary>
    /// Internal view of a column collection, giving its columns the ID source.
    /// </summary>
    interface IDataColumnCollectionInt : IDataColumnCollection
    {
        IDFactory IDFactory { get; }
    }
}
