/*
 * Declares the internal side of a text store, which adds non-generic enumeration to IStoreInt. It
 * exposes the text entity factory with the column, row and cell collections.
 */
using WelmeLio.Core.TextTable.Storage.Shared.Interface;
using System.Collections;
using IETextStore = WelmeLio.Core.TextTable.Storage.TextStore.Interface.ITextStore;

namespace WelmeLio.Core.TextTable.Storage.TextStore.Interface.Internal
{
    interface ITextStoreInt : IStoreInt, IEnumerable
    {
        ITextEntityFactory FactoryText { get; }
        IDataColumnCollection Columns { get; }
        ITextRowCollection Rows { get; }

        ITextCellCollection Cells { get; }
    }
}
