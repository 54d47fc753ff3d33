/*
 * Declares the internal cell map, indexed by column and row. It has a conditional add, bulk
 * removal along one column or across one row, and clearing.
 */
using WelmeLio.Core.TextTable.Storage.Shared.Interface;
using WelmeLio.Core.TextTable.Storage.TextStore;
using System.Collections;
using System.Collections.Generic;

namespace WelmeLio.Core.TextTable.Storage.TextStore.Interface.Internal
{
    interface ITextCellCollection
    {
        string this[IColumnEx column, ITextRow row] { get; set; }

        bool AddIfNull(IColumnEx column, ITextRow dataRow, string objValue);
        void Remove(IColumnEx column, IEnumerable<ITextRow> rows);
        void Remove(IEnumerable<IColumnEx> columns, ITextRow row);
        void Clear();
    }
}
