/*
 * Column edits made through a view but applied to its source: renaming, adding, duplicating,
 * inserting a copied block and deleting. Every change to the source columns happens between
 * Source.Columns.BeginEdit and EndEdit, with EndEdit in a finally block so the pair is closed even
 * after an early return or an exception. The overloads that take an ICellIteratorSource only take
 * its columns and pass them to the overloads that take a column sequence. ColumnAdd and
 * ColumnDuplicate turn a view index into a source position before inserting, while ColumnsInsert
 * puts each new column into the source and the view at the same offset and then fills its cells
 * row by row.
 */
namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Extensions
{
    using WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation;
    using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;
    using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Views;

    using System.Collections.Generic;

    public static partial class ViewExtensions
    {
        public static void ColumnsRename(this View rsTarget, ICellIteratorSource crRange, string newName)
        {
            rsTarget.ColumnsRename(crRange.Columns(), newName);
        }

        /// <summary>
        /// Every column in the sequence gets the same newName; an empty sequence still opens and
        /// closes an edit.
        /// </summary>
        public static void ColumnsRename(this View rsTarget, IEnumerable<Column> enumColumn, string newName)
        {
            try
            {
                rsTarget.Source.Columns.BeginEdit();
                foreach (var column in enumColumn)
                {
                    column.Name = newName;
                }
            }
            finally
            {
                rsTarget.Source.Columns.EndEdit();
            }
        }

        /// <summary>
        /// Returns the new source column. The -1 case and the other cases all return from inside
        /// the try, so the finally still runs EndEdit.
        /// </summary>
        public static Column ColumnAdd(this View rsTarget, int intIndex)
        {
            Column oColumn;
            try
            {
                rsTarget.Source.Columns.BeginEdit();
                // An index of -1 appends at the end of the source columns.
                if (intIndex == -1)
                {
                    oColumn = rsTarget.Source.Columns.AddNextName("New Column");
                    return oColumn;
                }

                int getPos;
                // View indexes are mapped to source positions, since a view may show columns in
                // another order or only a subset; an out-of-range index appends.
                if (rsTarget.Columns.IsIndexInRange(intIndex))
                {
                    var columCurEx = rsTarget.Columns[intIndex];
                    // Example: if view index 1 shows the column at source position 4, getPos is 4
                    // and the new column goes in front of it in the source.
                    getPos = rsTarget.Source.Columns.IndexOf(columCurEx);
                }
                else
                {
                    // Example: a view with 3 columns and intIndex 5 gives getPos equal to the
                    // source column count, so the column is appended.
                    getPos = rsTarget.Source.Columns.Count;
                }

                oColumn = rsTarget.Source.Columns.InsertNextName(getPos, "New Column");

                return oColumn;
            }
            finally
            {
                rsTarget.Source.Columns.EndEdit();
            }
        }

        /// <summary>
        /// Maps the index as ColumnAdd does, but the new column is made from columnSource and
        /// starts from its name instead of "New Column".
        /// </summary>
        public static Column ColumnDuplicate(this View rsTarget, Column columnSource, int intIndex)
        {
            Column oColumn;

            try
            {
                rsTarget.Source.Columns.BeginEdit();
                if (intIndex == -1)
                {
                    oColumn = rsTarget.Source.Columns.AddNextName(columnSource.Name, columnSource);
                    return oColumn;
                }

                int getPos;
                if (rsTarget.Columns.IsIndexInRange(intIndex))
                {
                    var columCurEx = rsTarget.Columns[intIndex];
                    getPos = rsTarget.Source.Columns.IndexOf(columCurEx);
                }
                else
                {
                    getPos = rsTarget.Source.Columns.Count;
                }

                oColumn = rsTarget.Source.Columns.InsertNextName(getPos, columnSource.Name, columnSource);

                return oColumn;
            }
            finally
            {
                rsTarget.Source.Columns.EndEdit();
            }
        }

        public static void ColumnsInsert(this View rsTarget, int intColumnOffset, CellBlock dcSource)
        {
            // Decided once before the loop; only a ViewTable may add rows while the block is
            // copied.
            var bCanGrowRow = rsTarget is ViewTable;
            try
            {
                rsTarget.Source.Columns.BeginEdit();
                for (var intColumn = 0; intColumn < dcSource.Columns.Count; intColumn++)
                {
                    var oColumn = dcSource.Columns[intColumn];
                    // Each column is inserted both into the source and into the view at the same
                    // offset, which then advances to keep the block's column order.
                    var newColumn = rsTarget.Source.Columns.InsertNextName(intColumnOffset, oColumn.Name, oColumn);

                    rsTarget.Columns.Insert(intColumnOffset, newColumn);

                    intColumnOffset++;
                    for (var intRow = 0; intRow < dcSource.Rows.Count; intRow++)
                    {
                        // Only a ViewTable may get new rows; other views drop source rows past
                        // their end.
                        if (intRow > rsTarget.Rows.Count - 1)
                        {
                            if (!bCanGrowRow)
                            {
                                break;
                            }

                            rsTarget.Rows.AddNew();
                        }

                        // Cells are matched by row index, so source row 0 fills view row 0 of the
                        // new column.
                        rsTarget[intRow, newColumn] = dcSource[intRow, oColumn];
                    }
                }
            }
            finally
            {
                rsTarget.Source.Columns.EndEdit();
            }
        }

        public static void ColumnsDelete(this View rsTarget, ICellIteratorSource crRange)
        {
            rsTarget.ColumnsDelete(crRange.Columns());
        }

        /// <summary>
        /// Deletion order matters for each column: the cells go first, then the column itself.
        /// </summary>
        public static void ColumnsDelete(this View rsTarget, IEnumerable<Column> enumColumn)
        {
            try
            {
                rsTarget.Source.Columns.BeginEdit();
                foreach (var oColumn in enumColumn)
                {
                    // Cell data is removed before the column so no cells are left for a column
                    // that no longer exists.
                    rsTarget.Source.Cells.Remove(oColumn, rsTarget.Source.Rows);
                    rsTarget.Source.Columns.Remove(oColumn);
                }
            }
            finally
            {
                rsTarget.Source.Columns.EndEdit();
            }

            // With no columns left the rows are meaningless, so they are cleared too.
            if (rsTarget.Source.Columns.Count == 0)
            {
                // Runs after EndEdit, so clearing the rows is outside the column edit bracket.
                rsTarget.Source.Rows.Clear();
            }
        }
    }
}
