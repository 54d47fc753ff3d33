using System.IO;

namespace WelmeLio.Core.TextTable.Storage.Shared.Interface
{
    /// <summary>
    /// Creates the columns of a store: new, copied from another column or read from a stream.
    /// </summary>
    public interface IEntityFactory
    {
        IDataColumn CreateColumn(IDataColumnCollection columnsOwner);
        IDataColumn CreateColumn(IDataColumnCollection columnsOwner, IColumnEx column);
        IDataColumn CreateColumn(IDataColumnCollection columnsOwner, BinaryReader binaryReader);
    }
}
