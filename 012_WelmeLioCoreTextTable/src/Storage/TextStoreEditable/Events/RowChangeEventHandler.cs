using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;

namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Events
{
    /// <summary>
    /// Represents the method that will handle the <see cref="RowChangeEventArgs"> </see>
    /// </summary>
    public delegate void RowChangeEventHandler(IRowCollection sender, RowChangeEventArgs e);

    /// <summary>
    /// Specifies row change event type.
    /// </summary>
    public enum RowChangeType { Adding, Added, Removing, Removed, Clearing, Cleared, Reset }
}
