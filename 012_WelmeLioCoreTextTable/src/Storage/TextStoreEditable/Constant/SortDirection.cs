namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Constant
{
    /// <summary>
    /// Specifies the sort direction.
    /// </summary>
    public enum SortDirection{ None, Ascending, Descending}
}
