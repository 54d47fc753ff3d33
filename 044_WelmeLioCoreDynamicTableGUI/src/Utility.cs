using System.Drawing;
using System.Windows.Forms;
using WelmeLio.Core.DynamicTable.Extensions;
using WelmeLio.Core.DynamicTable.Interfaces;
using WelmeLio.Core.DynamicTable.ReportSource;

namespace WelmeLio.Core.DynamicTable.GUI
{
    public static class Utility
    {
        public static HorizontalAlignment GetAlignment( this Column colSource )
        {
            return colSource.Alignment switch
            {
                Column.HAlignment.Center => HorizontalAlignment.Center,
                Column.HAlignment.Right => HorizontalAlignment.Right,
                _ => HorizontalAlignment.Left,
            };
        }

        /// <summary>
        /// Returns an array of widths for each column.
        /// </summary>
        /// <param name="grColumns">Graphics object to measure against</param>
        /// <param name="fontRowHeader">Header font</param>
        /// <param name="fontRow">Row font</param>
        /// <param name="rsSource">Data source for widths calculation.</param>
        /// <returns>Array of integers with widths for each column. The column widths is equal
        /// or wider than the header width</returns>
        public static int[] MeasureColumnWidths( Graphics grColumns, Font fontRowHeader, Font fontRow, ICellSource rsSource )
        {
            // Covers every row of the source.
            return MeasureColumnWidths( grColumns, fontRowHeader, fontRow, rsSource, 0, rsSource.Rows.Count );

        }
        /// <summary>
        /// Returns an array of widths for each column.
        /// </summary>
        /// <param name="grColumns">Graphics object to measure against</param>
        /// <param name="fontRowHeader">Header font</param>
        /// <param name="fontRow">Row font</param>
        /// <param name="rsSource">Data source for widths calculation.</param>
        /// <param name="nStartRow">The very first row of the data source to include.</param>
        /// <param name="nCount">The number of lines, including <paramref name="nStartRow">starting</paramref> row
        /// to be included in calculation. If there are less rows in source, only those are calculated.</param>
        /// <returns>Array of integers with widths for each column. The column widths is equal
        /// or wider than the header width</returns>
        public static int[] MeasureColumnWidths( Graphics grColumns,
                                                            Font fontRowHeader,
                                                            Font fontRow,
                                                            ICellSource rsSource,
                                                            int nStartRow,
                                                            int nCount )
        {
            int nTextColWidth;

            int[] aColumns = new int[ rsSource.Columns.Count ];
            System.Array.Clear( aColumns, 0, aColumns.Length );


            // Stops at whichever comes first, the end of the source or nStartRow + nCount, so an
            // oversized count is cut to the rows present.
            for( int nRow = nStartRow; nRow < rsSource.Rows.Count && nRow < nStartRow + nCount; nRow++ )
            {
                for( int nCol = 0; nCol < rsSource.Columns.Count; nCol++ )
                {
                    Column colThis = rsSource.Columns[ nCol ];

                    //rows
                    SizeF ft = grColumns.MeasureString( rsSource.GetFormatedValue( nRow, colThis ), fontRow );
                    nTextColWidth = (int)ft.Width;
                    // Adds a quarter of the font height as padding, after truncating the measured
                    // width; 37.8 px with a 16 px font gives 37 + 4 = 41.
                    nTextColWidth += fontRow.Height / 4;
                    // The column may trim the width; only positive results are kept, and a column
                    // keeps the widest of its cells.
                    nTextColWidth = colThis.CheckTrimWidth( nTextColWidth );
                    if( nTextColWidth > 0 && nTextColWidth > aColumns[ nCol ] )
                        aColumns[ nCol ] = nTextColWidth;
                }
            }

            // Header captions are measured after all cells so they can only widen a column, never
            // narrow it.
            for( int nCol = 0; nCol < rsSource.Columns.Count; nCol++ )
            {
                Column colThis = rsSource.Columns[ nCol ];

                // This is the header.
                nTextColWidth = (int)grColumns.MeasureString( colThis.Name, fontRowHeader ).Width;
                nTextColWidth += fontRowHeader.Height / 4;

                // Only a column that already got a positive width from its cells is widened to its
                // header; a column with no measured rows stays 0.
                if( aColumns[ nCol ] > 0 && nTextColWidth > aColumns[ nCol ] )
                    aColumns[ nCol ] = nTextColWidth;
            }
            return aColumns;
        }
    }
}
