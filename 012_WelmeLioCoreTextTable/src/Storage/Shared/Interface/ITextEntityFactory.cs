using System.IO;
using WelmeLio.Core.TextTable.Storage.TextStore.Interface;

namespace WelmeLio.Core.TextTable.Storage.Shared.Interface
{
    /// <summary>
    /// Creates the columns and the rows of a text store.
    /// </summary>
    public interface ITextEntityFactory : IEntityFactory
    {
        ITextRow CreateRow(ITextStore textStore);
        ITextRow CreateRow(ITextStore textStore, ITextRow rowCopy);
        ITextRow CreateRow(ITextStore textStore, BinaryReader binaryReader);
    }
}
