/*
 * Helpers for laying out the grid. One maps a column's alignment to a WinForms alignment. The
 * others compute a width for each column by measuring the formatted text of the cells over a range
 * of rows, then letting the header names widen columns that already have content.
 */
using System.Drawing;

using WelmeLio.Core.DynamicTable.ReportSource;
using WelmeLio.Core.DynamicTable.Interfaces;
using System.Windows.Forms;
using WelmeLio.Core.DynamicTable.Extensions;

namespace WelmeLio.Core.DynamicTable.Grid.Macro
{
	public static class Utility
	{
        /// <summary>
        /// Center and Right map directly; Left, null or any other value gives Left.
        /// </summary>
        public static HorizontalAlignment GetAlignment(this Column colSource)
        {
            switch (colSource.Alignment)
            {
                case Column.HAlignment.Center: return HorizontalAlignment.Center;
                case Column.HAlignment.Right: return HorizontalAlignment.Right;
            }
            return HorizontalAlignment.Left;
        }

        public static int[] MeasureColumnWidths(Graphics grColumns, Font fontRowHeader, Font fontRow, ICellSource rsSource)
		{
			// Measures every row in the source.
			return MeasureColumnWidths(grColumns, fontRowHeader, fontRow, rsSource, 0, rsSource.Rows.Count);
		}

		/// <summary>
		/// The row range is clipped to the source's row count, so a count past the end is harmless.
		/// The result has one entry per column, and a column with no positive measured width stays
		/// 0.
		/// </summary>
		public static int[] MeasureColumnWidths(Graphics grColumns, Font fontRowHeader, Font fontRow, ICellSource rsSource, int nStartRow, int nCount)
		{
			int[] nRetVal = new int[rsSource.Columns.Count];
            System.Array.Clear(nRetVal, 0, nRetVal.Length);
            for (int intRow = nStartRow; intRow < rsSource.Rows.Count && intRow < nStartRow + nCount; intRow++)
            {
				for (int intCol = 0; intCol < rsSource.Columns.Count; intCol++)
				{
                    Column colSource = rsSource.Columns[intCol];
                    // Each cell is measured as the source formats it, padded by a quarter of the
                    // font height, and then passed through the column's CheckTrimWidth.
                    int nWidth = (int)grColumns.MeasureString(rsSource.GetFormatedValue(intRow, colSource), fontRow).Width;
                    nWidth += fontRow.Height / 4;
                    nWidth = colSource.CheckTrimWidth(nWidth);
                    // Non-positive widths from CheckTrimWidth are skipped. Otherwise the widest
                    // cell wins.
                    if (nWidth > 0)
                    {
                        if (nWidth > nRetVal[intCol])
                            nRetVal[intCol] = nWidth;
                    }
				}
			}
			for (int intCol = 0; intCol < rsSource.Columns.Count; intCol++)
			{
                Column colSource = rsSource.Columns[intCol];
                int nWidth = (int)grColumns.MeasureString(colSource.Name, fontRowHeader).Width;
                nWidth += fontRowHeader.Height / 4;
                // The header only widens columns that already have content. For example, content
                // 40 with header 55 gives 55, but content 0 stays 0 whatever the header's width.
                if (nRetVal[intCol] > 0 && nWidth > nRetVal[intCol])
                    nRetVal[intCol] = nWidth;
			}
			return nRetVal;
		}
	}
}
