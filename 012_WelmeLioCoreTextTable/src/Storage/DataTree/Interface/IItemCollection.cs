namespace WelmeLio.Core.TextTable.Storage.DataTree.Interface
{
    /// <summary>
    /// Children held by a data leaf, either named leaves or an array of leaf collections.
    /// </summary>
    internal interface IItemCollection
    {
        int Count { get; }

        void DeleteAt(int intIndex);
        void DeleteAll();
        void Unlink();
    }
}
