namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Events
{
    /// <summary>
    /// Represents the method that will handle the <see cref="RowBlockChangeEventArgs"> </see>
    /// </summary>
    public delegate void RowBlockChangeEventHandler(Interfaces.IRowCollection sender, RowBlockChangeEventArgs e);

    /// <summary>
    /// Specifies row block change event type
    /// </summary>
    public enum RowBlockChangeType { Removing, Removed }
}
