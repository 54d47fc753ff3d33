/*
 * Declares a store of text rows that can be enumerated, whose string cells are read and written by
 * row index or row object with a column index or column object, and which creates new rows.
 */
using WelmeLio.Core.TextTable.Storage.Shared.Interface;
using System.Collections;
using System.Collections.Generic;

namespace WelmeLio.Core.TextTable.Storage.TextStore.Interface
{
    public interface ITextStore : IEnumerable<ITextRow>
    {
        string this[int nRow, int nColumn] { get; set; }
        string this[int nRow, IColumnEx column] { get; set; }
        string this[ITextRow row, IColumnEx column] { get; set; }

        IDataColumnCollection Columns { get; }
        ITextRowCollection Rows { get; }

        ITextRow CreateRow();
    }
}
