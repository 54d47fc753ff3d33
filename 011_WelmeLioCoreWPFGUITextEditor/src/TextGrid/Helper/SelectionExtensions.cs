/*
 * Extension methods over a TextGridSelection. Two lazy iterators turn its bounds into one Cell per
 * column or per row, and three predicates pass membership questions to the selection's own
 * Contains methods.
 */
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Support;
using System.Collections.Generic;

namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Helper
{
    public static class SelectionExtensions
    {
        /// <summary>
        /// Yields one Cell per column from LeftColumn to RightColumn inclusive, with -1 as the row.
        /// Bounds 2 to 4 give three cells, and a left bound past the right gives none. Bounds are
        /// re-read on each step of enumeration.
        /// </summary>
        public static IEnumerable<Cell> SelectedColumns(this TextGridSelection selection)
        {
            for (int column = selection.Bounds.LeftColumn; column <= selection.Bounds.RightColumn; column++)
                yield return new Cell(column, -1);
        }
        /// <summary>
        /// Same pattern for rows: TopRow to BottomRow inclusive, with -1 as the column.
        /// </summary>
        public static IEnumerable<Cell> SelectedRows(this TextGridSelection selection)
        {
            for (int row = selection.Bounds.TopRow; row <= selection.Bounds.BottomRow; row++)
                yield return new Cell(-1, row);
        }

        public static bool IsColumnSelected(this TextGridSelection selection, int column)
        {
            return selection.ContainsColumn(column);
        }

        public static bool IsRowSelected(this TextGridSelection selection, int row)
        {
            return selection.ContainsRow(row);
        }

        public static bool IsCellSelected(this TextGridSelection selection, ICell cell)
        {
            return selection.ContainsCell(cell);
        }
    }
}
