namespace WelmeLio.Core.TextTable.Storage.Shared.Interface
{
    /// <summary>
    /// A row of a text store; its cell values are read and written by column.
    /// </summary>
    public interface ITextRow : IRowEx
    {
        string this[IColumnEx column] { get; set; }
    }
}
