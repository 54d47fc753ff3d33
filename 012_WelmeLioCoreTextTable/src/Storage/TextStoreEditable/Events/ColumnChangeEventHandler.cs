using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;

namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Events
{
    /// <summary>
    /// Represents the method that will handle the <see cref="ColumnChangeEventArgs"/>
    /// </summary>
    public delegate void ColumnChangeEventHandler(IColumnCollection sender, ColumnChangeEventArgs e);

    /// <summary>
    /// Specifies column change event type.
    /// </summary>
    public enum ColumnChangeType { Added, Removing, Removed, Moved, Changed, Reseting, Reset }
}
