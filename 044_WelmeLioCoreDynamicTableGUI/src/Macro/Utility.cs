/*
 * Extension helpers for showing Column data in WinForms controls: one maps a column's alignment to
 * HorizontalAlignment, the others measure column widths for a cell source. For each column, the
 * width is the widest formatted cell value in a row range plus a quarter of the font height,
 * passed through the column's trim check. The header name can then widen that width, but only for
 * a column that already has a positive data width.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using WelmeLio.Core.DynamicTable.ReportSource;
using System.Drawing;
using WelmeLio.Core.DynamicTable.Interfaces;
using WelmeLio.Core.DynamicTable.Extensions;
using WelmeLio.Core.DynamicTable.ReportSource.Views;

namespace WelmeLio.Core.DynamicTable.GUI.Macro
{
    public static class Utility
    {
        /// <summary>
        /// Center and Right map directly; every other value, Left included, becomes Left.
        /// </summary>
        public static HorizontalAlignment GetAlignment(this Column colSource)
        {
            switch (colSource.Alignment)
            {
                case Column.HAlignment.Center: return HorizontalAlignment.Center;
                case Column.HAlignment.Right: return HorizontalAlignment.Right;
                default: return HorizontalAlignment.Left;
            }
        }

        public static int[] MeasureColumnWidths(Graphics grColumns, Font fontRowHeader, Font fontRow, ICellSource rsSource)
        {
            // Measures every row, from 0 to the source's row count.
            return MeasureColumnWidths(grColumns, fontRowHeader, fontRow, rsSource, 0, rsSource.Rows.Count);
        }

        public static int[] MeasureColumnWidths(Graphics grColumns, Font fontRowHeader, Font fontRow, ICellSource rsSource, int nStartRow, int nCount)
        {
            int[] anWidths = new int[rsSource.Columns.Count];
            Array.Clear(anWidths, 0, anWidths.Length);
            int iWidth;
            Column col;
            // The range is clipped to the row count: with 100 rows, nStartRow 95 and nCount 10
            // measure rows 95–99.
            for (int iRow = nStartRow; iRow < rsSource.Rows.Count && iRow < nStartRow + nCount; iRow++)
            {
                for (int iCol = 0; iCol < rsSource.Columns.Count; iCol++)
                {
                    col = rsSource.Columns[iCol];
                    iWidth = (int)grColumns.MeasureString(rsSource.GetFormatedValue(iRow, col), fontRow).Width;
                    // Padding is a quarter of the font height in integer division: a 16-pixel font
                    // adds 4, and a 3-pixel font adds 0.
                    iWidth += fontRow.Height / 4;
                    // The column may change the width here; a result of 0 or less never counts
                    // toward the maximum.
                    iWidth = col.CheckTrimWidth(iWidth);
                    if (iWidth > 0 && iWidth > anWidths[iCol]) anWidths[iCol] = iWidth;
                }
            }

            for (int iCol = 0; iCol < rsSource.Columns.Count; iCol++)
            {
                col = rsSource.Columns[iCol];
                iWidth = (int)grColumns.MeasureString(col.Name, fontRowHeader).Width;
                iWidth += fontRowHeader.Height / 4;
                // A column whose cells all measured 0 or less, or an empty row range, stays 0 even
                // when it has a header name.
                if (anWidths[iCol] > 0 && iWidth > anWidths[iCol]) anWidths[iCol] = iWidth;
            }
            return anWidths;
        }
    }
}
