/*
 * Orders column mapping rows: rows with a left column come first, sorted by that column, and rows
 * with only a right column are sorted by their right column. A null row sorts before any other
 * row.
 */
using WelmeLio.Core.TextTable.Storage.TextStoreEditable;
using System;
using System.Collections.Generic;

namespace DataCompare.WPFGUI.ViewControl.ColumnSelectMap.Model
{
    public class ColumnMapItemComparer : IComparer<ColumnMapItem>
    {
        public int Compare(ColumnMapItem x, ColumnMapItem y)
        {
            if ((x == null) && (y == null))
            {
                return 0;
            }
            if (x == null)
            {
                return -1;
            }

            if (y == null)
            { 
                return 1;
            }
            // Both rows have a left column, so those columns decide the order and the right
            // columns are not consulted.
            if (x.LeftColumn != null)
            {
                if (y.LeftColumn != null)
                {
                    return Compare(x.LeftColumn, y.LeftColumn);
                }
                // x has a left column and y does not, so x sorts ahead.
                return -1;
            }

            if (y.LeftColumn != null)
            {
                // Only y has a left column, so y sorts ahead.
                return 1;
            }

            if (x.RightColumn != null)
            {
                if (y.RightColumn != null)
                {
                    return Compare(x.RightColumn, y.RightColumn);
                }
                // x has a right column and y has neither column, so the empty row y sorts ahead.
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Ordinal difference first, then the name in the current culture; ordinals 2 and 5 give
        /// -3, so the column at 2 sorts first.
        /// </summary>
        private int Compare(Column x, Column y)
        {
            int n = x.Ordinal - y.Ordinal;

            if (n == 0)
            {
                n = string.Compare(x.Name, y.Name, StringComparison.CurrentCulture);
            }
            return n;
        }
    }
}
