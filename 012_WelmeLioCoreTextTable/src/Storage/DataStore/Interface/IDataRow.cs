using WelmeLio.Core.TextTable.Storage.Shared.Interface;

namespace WelmeLio.Core.TextTable.Storage.DataStore.Interface
{
    /// <summary>
    /// A row of a data store; its cell values are typed objects read and written by column.
    /// </summary>
    public interface IDataRow : IRowEx
    {
        object this[IDataColumn column] { get; set; }
    }
}
