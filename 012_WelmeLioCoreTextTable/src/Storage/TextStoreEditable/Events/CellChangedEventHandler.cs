using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;

namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Events
{
    /// <summary>
    /// Represents the method that will handle the <see cref="CellChangedEventArgs"> </see>
    /// </summary>
    internal delegate void CellChangedEventHandler(ICellCollection sender, CellChangedEventArgs e);

    /// <summary>
    /// Specifies cell changed event type
    /// </summary>
    public enum CellChangedType { Added, Changed, Deleted, Reset }
}
