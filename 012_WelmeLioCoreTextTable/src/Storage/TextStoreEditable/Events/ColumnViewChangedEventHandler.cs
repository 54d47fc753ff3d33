using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Views;

namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Events
{
    /// <summary>
    /// Specifies type of column view changed event.
    /// </summary>
    public enum ColumnViewChangeType { Added, Removing, Moved, Changed, Visual, Reset }

    /// <summary>
    /// Represents the method that will handle the <see cref="ColumnViewChangedEventArgs"/>
    /// </summary>
    public delegate void ColumnViewChangedEventHandler(IColumnViewCollection sender, ColumnViewChangedEventArgs e);
}
