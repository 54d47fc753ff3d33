namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Constant
{

    /// <summary>
    /// Specifies horizontal cell alignment type for a column.
    /// </summary>
    public enum HAlignment {Center = 0, Left = 1, Right = 2}
}
