namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Events
{
    /// <summary>
    /// Represents the method that will handle the <see cref="BlockMoveEventEventArgs"/>
    /// </summary>
    public delegate void BlockMoveEventEventHandler(Interfaces.IRowCollection sender, BlockMoveEventEventArgs e);

    /// <summary>
    /// Specifies block move event type
    /// </summary>
    public enum BlockMoveEventType { Moving, Moved }
}
