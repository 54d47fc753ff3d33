/*
 * Declares read-only row sort properties, reached by column or by position, with a count, a column
 * membership test and an empty check.
 */
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;

namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.RowManipulation
{
    public interface IRowSort
    {
        RowSortProperty this[Column colIndex]{ get; }
        RowSortProperty this[int intIndex]{ get; }

        int Count { get; }
        bool Contains( Column colCompare);
        bool IsEmpty();
    }
}
