/*
 * Edits a rectangular range of a table grid: inserting a CellBlock at an offset, setting or
 * blanking cells, filling from one edge or into blank cells, removing repeated neighbouring
 * values, copying a range to or from the block one range-size away, and shifting or moving a block
 * with optional wrap-around. RangeInsert works on a View through row and column objects. Every
 * other method uses IReportSource's integer indexer and Rows/Columns counts, reading and writing
 * the same store. Loop direction matters: copies run so each source cell is read before it is
 * overwritten, and the fill-empty methods run so a cell just filled can feed the next one. The
 * Move methods return false, changing nothing, when the block would leave the table.
 */
namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Extensions
{
    using WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation;
    using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;
    using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Views;

    public static partial class ViewExtensions
    {
        /// <param name="cellOffset">Offset to insert into</param>
        public static void RangeInsert(this View rsTarget, ICell cellOffset, CellBlock dcSource, bool bOverwrite, bool emptyTransparent)
        {
            // Writes dcSource with its top-left corner at cellOffset, or at 0,0 when cellOffset is
            // empty. Rows past the end are appended only for a ViewTable; other views stop at
            // their last row. With bOverwrite each block row goes into the existing row; otherwise
            // a new row is inserted. Empty source values are skipped when emptyTransparent is set,
            // and written as null when it is not.
            var bCanGrowRow = rsTarget is ViewTable;
            if (cellOffset.IsEmpty)
            {
                cellOffset = new Cell(0, 0);
            }

            var rngR1C1 = new CellRect(cellOffset, dcSource);

            // only inserts what fits on the target
            rngR1C1.ClipWidthTo(rsTarget);

            if (!rngR1C1.IsEmpty())
            {
                for (var rowIndex = rngR1C1.TopRow; rowIndex <= rngR1C1.BottomRow; rowIndex++)
                {
                    Row oRowCur;
                    if (rowIndex > rsTarget.Rows.Count - 1)
                    {
                        if (!bCanGrowRow)
                        {
                            break;
                        }

                        oRowCur = rsTarget.Rows.AddNew();
                    }
                    else
                    {
                        // Without overwrite, each InsertNew pushes the original row at that index
                        // down by one, so the block rows end up one after another in front of it.
                        oRowCur = bOverwrite ? rsTarget.Rows[rowIndex] : rsTarget.Rows.InsertNew(rowIndex);
                    }

                    for (var columnIndex = rngR1C1.LeftColumn; columnIndex <= rngR1C1.RightColumn; columnIndex++)
                    {
                        // A column beyond the view is skipped cell by cell instead of ending the
                        // row.
                        if (columnIndex >= rsTarget.Columns.Count)
                        {
                            continue;
                        }

                        var oColumnCur = rsTarget.Columns[columnIndex];

                        // Block coordinates are relative to the offset: with cellOffset 2,1 the
                        // target cell 3,4 reads dcSource[1,3].
                        var val = dcSource[rowIndex - cellOffset.Row, columnIndex - cellOffset.Column];
                        if (!string.IsNullOrEmpty(val))
                        {
                            rsTarget[oRowCur, oColumnCur] = val;
                        }
                        else if (!emptyTransparent)
                        {
                            rsTarget[oRowCur, oColumnCur] = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes objValue to each cell that crRange yields. The test does not depend on the cell,
        /// so with emptyTransparent set and an empty or null objValue, nothing is written at all.
        /// </summary>
        public static void RangeSetValue(this IReportSource rsTarget, ICellIteratorSource crRange, string objValue, bool emptyTransparent)
        {
            foreach (var c in crRange.Cells())
            {
                if (!emptyTransparent || !string.IsNullOrEmpty(objValue))
                {
                    rsTarget.SetValue(c.Row, c.Column, objValue);
                }
            }
        }

        /// <summary>
        /// Writes the same array into each row of the range. A column takes the entry at its
        /// distance from LeftColumn, e.g. LeftColumn 3 and column 5 use aobjValue[2], so the array
        /// needs at least as many entries as the range is wide. Empty entries are skipped under
        /// emptyTransparent.
        /// </summary>
        public static void RangeSetValues(this IReportSource rsTarget, CellRect crRange, string[] aobjValue, bool emptyTransparent)
        {
            for (var intRowCur = crRange.TopRow; intRowCur <= crRange.BottomRow; intRowCur++)
            {
                for (var intColumnCur = crRange.LeftColumn; intColumnCur <= crRange.RightColumn; intColumnCur++)
                {
                    var val = aobjValue[intColumnCur - crRange.LeftColumn];

                    if (!emptyTransparent || !string.IsNullOrEmpty(val))
                    {
                        rsTarget[intRowCur, intColumnCur] = val;
                    }
                }
            }
        }

        /// <summary>
        /// Sets each cell that crRange yields to null.
        /// </summary>
        public static void RangeBlank(this IReportSource rsTarget, ICellIteratorSource crRange)
        {
            foreach (var c in crRange.Cells())
            {
                rsTarget[c.Row, c.Column] = null;
            }
        }

        /// <summary>
        /// Copies the range's top row into every lower row of the range; the top row itself is only
        /// read.
        /// </summary>
        public static void RangeFillDown(this IReportSource rsTarget, CellRect crRange)
        {
            for (var intRowCur = crRange.TopRow + 1; intRowCur <= crRange.BottomRow; intRowCur++)
            {
                for (var intColumnCur = crRange.LeftColumn; intColumnCur <= crRange.RightColumn; intColumnCur++)
                {
                    rsTarget[intRowCur, intColumnCur] = rsTarget[crRange.TopRow, intColumnCur];
                }
            }
        }

        /// <summary>
        /// Copies the range's bottom row into every row above it within the range.
        /// </summary>
        public static void RangeFillUp(this IReportSource rsTarget, CellRect crRange)
        {
            for (var intRowCur = crRange.BottomRow - 1; intRowCur >= crRange.TopRow; intRowCur--)
            {
                for (var intColumnCur = crRange.LeftColumn; intColumnCur <= crRange.RightColumn; intColumnCur++)
                {
                    rsTarget[intRowCur, intColumnCur] = rsTarget[crRange.BottomRow, intColumnCur];
                }
            }
        }

        /// <summary>
        /// Copies the range's leftmost column into each column to its right; the leftmost column
        /// itself is only read.
        /// </summary>
        public static void RangeFillLeft(this IReportSource rsTarget, CellRect crRange)
        {
            for (var intColumnCur = crRange.LeftColumn + 1; intColumnCur <= crRange.RightColumn; intColumnCur++)
            {
                for (var intRowCur = crRange.TopRow; intRowCur <= crRange.BottomRow; intRowCur++)
                {
                    rsTarget[intRowCur, intColumnCur] = rsTarget[intRowCur, crRange.LeftColumn];
                }
            }
        }

        /// <summary>
        /// Copies the range's rightmost column into each column to its left.
        /// </summary>
        public static void RangeFillRight(this IReportSource rsTarget, CellRect crRange)
        {
            for (var intColumnCur = crRange.RightColumn - 1; intColumnCur >= crRange.LeftColumn; intColumnCur--)
            {
                for (var intRowCur = crRange.TopRow; intRowCur <= crRange.BottomRow; intRowCur++)
                {
                    rsTarget[intRowCur, intColumnCur] = rsTarget[intRowCur, crRange.RightColumn];
                }
            }
        }

        /// <summary>
        /// Each null, empty or whitespace-only cell below the top row takes the cell directly above
        /// it. Working from top to bottom lets a filled value carry on, so a column holding A,
        /// blank, blank becomes A, A, A. The top row is only read.
        /// </summary>
        public static void RangeFillEmptyDown(this IReportSource rsTarget, CellRect crRange)
        {
            for (var intRowCur = crRange.TopRow + 1; intRowCur <= crRange.BottomRow; intRowCur++)
            {
                for (var intColumnCur = crRange.LeftColumn; intColumnCur <= crRange.RightColumn; intColumnCur++)
                {
                    if (string.IsNullOrWhiteSpace(rsTarget[intRowCur, intColumnCur]))
                    {
                        rsTarget[intRowCur, intColumnCur] = rsTarget[intRowCur - 1, intColumnCur];
                    }
                }
            }
        }

        /// <summary>
        /// Works from bottom to top, so each blank cell takes the value below it, which may itself
        /// have just been filled; the bottom row is only read.
        /// </summary>
        public static void RangeFillEmptyUp(this IReportSource rsTarget, CellRect crRange)
        {
            for (var intRowCur = crRange.BottomRow - 1; intRowCur >= crRange.TopRow; intRowCur--)
            {
                for (var intColumnCur = crRange.LeftColumn; intColumnCur <= crRange.RightColumn; intColumnCur++)
                {
                    if (string.IsNullOrWhiteSpace(rsTarget[intRowCur, intColumnCur]))
                    {
                        rsTarget[intRowCur, intColumnCur] = rsTarget[intRowCur + 1, intColumnCur];
                    }
                }
            }
        }

        /// <summary>
        /// Works from left to right, so each blank cell after the first column takes the value on
        /// its left, which may itself have just been filled.
        /// </summary>
        public static void RangeFillEmptyLeft(this IReportSource rsTarget, CellRect crRange)
        {
            for (var intColumnCur = crRange.LeftColumn + 1; intColumnCur <= crRange.RightColumn; intColumnCur++)
            {
                for (var intRowCur = crRange.TopRow; intRowCur <= crRange.BottomRow; intRowCur++)
                {
                    if (string.IsNullOrWhiteSpace(rsTarget[intRowCur, intColumnCur]))
                    {
                        rsTarget[intRowCur, intColumnCur] = rsTarget[intRowCur, intColumnCur - 1];
                    }
                }
            }
        }

        /// <summary>
        /// Works from right to left, so each blank cell takes the value to its right; the rightmost
        /// column is only read.
        /// </summary>
        public static void RangeFillEmptyRight(this IReportSource rsTarget, CellRect crRange)
        {
            for (var intColumnCur = crRange.RightColumn - 1; intColumnCur >= crRange.LeftColumn; intColumnCur--)
            {
                for (var intRowCur = crRange.TopRow; intRowCur <= crRange.BottomRow; intRowCur++)
                {
                    if (string.IsNullOrWhiteSpace(rsTarget[intRowCur, intColumnCur]))
                    {
                        rsTarget[intRowCur, intColumnCur] = rsTarget[intRowCur, intColumnCur + 1];
                    }
                }
            }
        }

        /// <summary>
        /// Walks each column from top to bottom and nulls a non-empty cell that equals the last
        /// kept value (ordinal, case-sensitive), so each run keeps only its first cell: A, A, B, A
        /// becomes A, null, B, A. An empty cell is kept and becomes the value compared against, so
        /// it ends a run.
        /// </summary>
        public static void RangeRemoveDuplicateDown(this IReportSource rsTarget, CellRect crRange)
        {
            // Not reset between columns: the first cell of a column is compared with the last
            // value kept in the previous column.
            string strValCur = null;
            for (var intColumnCur = crRange.LeftColumn; intColumnCur <= crRange.RightColumn; intColumnCur++)
            {
                for (var intRowCur = crRange.TopRow; intRowCur <= crRange.BottomRow; intRowCur++)
                {
                    var oCell = rsTarget[intRowCur, intColumnCur];
                    if (!string.IsNullOrEmpty(oCell) && string.Equals(oCell, strValCur))
                    {
                        rsTarget[intRowCur, intColumnCur] = null;
                    }
                    else
                    {
                        strValCur = oCell;
                    }
                }
            }
        }

        /// <summary>
        /// Same rule as RangeRemoveDuplicateDown, but bottom to top, so each run keeps its lowest
        /// cell; the last kept value also carries from one column to the next.
        /// </summary>
        public static void RangeRemoveDuplicateUp(this IReportSource rsTarget, CellRect crRange)
        {
            string strValCur = null;
            for (var intColumnCur = crRange.LeftColumn; intColumnCur <= crRange.RightColumn; intColumnCur++)
            {
                for (var intRowCur = crRange.BottomRow; intRowCur >= crRange.TopRow; intRowCur--)
                {
                    var oCell = rsTarget[intRowCur, intColumnCur];
                    if (!string.IsNullOrEmpty(oCell) && string.Equals(oCell, strValCur))
                    {
                        rsTarget[intRowCur, intColumnCur] = null;
                    }
                    else
                    {
                        strValCur = oCell;
                    }
                }
            }
        }

        /// <summary>
        /// Row by row, left to right, keeping the leftmost cell of each run; the last kept value
        /// carries over from the end of one row to the start of the next.
        /// </summary>
        public static void RangeRemoveDuplicateLeft(this IReportSource rsTarget, CellRect crRange)
        {
            string strValCur = null;
            for (var intRowCur = crRange.TopRow; intRowCur <= crRange.BottomRow; intRowCur++)
            {
                for (var intColumnCur = crRange.LeftColumn; intColumnCur <= crRange.RightColumn; intColumnCur++)
                {
                    var oCell = rsTarget[intRowCur, intColumnCur];
                    if (!string.IsNullOrEmpty(oCell) && string.Equals(oCell, strValCur))
                    {
                        rsTarget[intRowCur, intColumnCur] = null;
                    }
                    else
                    {
                        strValCur = oCell;
                    }
                }
            }
        }

        /// <summary>
        /// Row by row, right to left, keeping the rightmost cell of each run.
        /// </summary>
        public static void RangeRemoveDuplicateRight(this IReportSource rsTarget, CellRect crRange)
        {
            string strValCur = null;
            for (var intRowCur = crRange.TopRow; intRowCur <= crRange.BottomRow; intRowCur++)
            {
                for (var intColumnCur = crRange.RightColumn; intColumnCur >= crRange.LeftColumn; intColumnCur--)
                {
                    var oCell = rsTarget[intRowCur, intColumnCur];
                    if (!string.IsNullOrEmpty(oCell) && string.Equals(oCell, strValCur))
                    {
                        rsTarget[intRowCur, intColumnCur] = null;
                    }
                    else
                    {
                        strValCur = oCell;
                    }
                }
            }
        }

        /// <summary>
        /// Each cell takes the value Height rows above it in the same column, e.g. with Height 3,
        /// row 5 takes row 2. Where that index is below 0, the cell becomes null.
        /// </summary>
        public static void RangeDuplicateFromAbove(this IReportSource rsTarget, CellRect crRange)
        {
            for (var intRowCur = crRange.TopRow; intRowCur <= crRange.BottomRow; intRowCur++)
            {
                var intOffset = intRowCur - crRange.Height;
                for (var intColumnCur = crRange.LeftColumn; intColumnCur <= crRange.RightColumn; intColumnCur++)
                {
                    rsTarget[intRowCur, intColumnCur] = intOffset >= 0 ? rsTarget[intOffset, intColumnCur] : null;
                }
            }
        }

        /// <summary>
        /// Each cell takes the value Height rows below it, working from bottom to top. Where that
        /// row is at or past Rows.Count, the cell becomes null.
        /// </summary>
        public static void RangeDuplicateFromBelow(this IReportSource rsTarget, CellRect crRange)
        {
            for (var intRowCur = crRange.BottomRow; intRowCur >= crRange.TopRow; intRowCur--)
            {
                var intOffset = intRowCur + crRange.Height;
                for (var intColumnCur = crRange.LeftColumn; intColumnCur <= crRange.RightColumn; intColumnCur++)
                {
                    rsTarget[intRowCur, intColumnCur] = intOffset < rsTarget.Rows.Count ? rsTarget[intOffset, intColumnCur] : null;
                }
            }
        }

        /// <summary>
        /// Each cell takes the value Width columns to its left, or null when that index is below 0.
        /// Columns run from right to left.
        /// </summary>
        public static void RangeDuplicateFromLeft(this IReportSource rsTarget, CellRect crRange)
        {
            for (var intColumnCur = crRange.RightColumn; intColumnCur >= crRange.LeftColumn; intColumnCur--)
            {
                var intOffset = intColumnCur - crRange.Width;
                for (var intRowCur = crRange.TopRow; intRowCur <= crRange.BottomRow; intRowCur++)
                {
                    rsTarget[intRowCur, intColumnCur] = intOffset >= 0 ? rsTarget[intRowCur, intOffset] : null;
                }
            }
        }

        /// <summary>
        /// Each cell takes the value Width columns to its right, or null when that column is at or
        /// past Columns.Count.
        /// </summary>
        public static void RangeDuplicateFromRight(this IReportSource rsTarget, CellRect crRange)
        {
            for (var intColumnCur = crRange.LeftColumn; intColumnCur <= crRange.RightColumn; intColumnCur++)
            {
                var intOffset = intColumnCur + crRange.Width;
                for (var intRowCur = crRange.TopRow; intRowCur <= crRange.BottomRow; intRowCur++)
                {
                    rsTarget[intRowCur, intColumnCur] = intOffset < rsTarget.Columns.Count ? rsTarget[intRowCur, intOffset] : null;
                }
            }
        }

        /// <summary>
        /// Copies the range onto the block Height rows above it. A source row whose target index
        /// would be below 0 is skipped, so near the top only part of the range is copied.
        /// </summary>
        public static void RangeDuplicateToAbove(this IReportSource rsTarget, CellRect crRange)
        {
            for (var intRowCur = crRange.TopRow; intRowCur <= crRange.BottomRow; intRowCur++)
            {
                var intOffset = intRowCur - crRange.Height;
                if (intOffset < 0)
                {
                    continue;
                }

                for (var intColumnCur = crRange.LeftColumn; intColumnCur <= crRange.RightColumn; intColumnCur++)
                {
                    rsTarget[intOffset, intColumnCur] = rsTarget[intRowCur, intColumnCur];
                }
            }
        }

        /// <summary>
        /// Copies the range onto the block Height rows below it, bottom row first. A row whose
        /// target is at or past Rows.Count is skipped.
        /// </summary>
        public static void RangeDuplicateToBelow(this IReportSource rsTarget, CellRect crRange)
        {
            for (var intRowCur = crRange.BottomRow; intRowCur >= crRange.TopRow; intRowCur--)
            {
                var intOffset = intRowCur + crRange.Height;
                for (var intColumnCur = crRange.LeftColumn; intColumnCur <= crRange.RightColumn; intColumnCur++)
                {
                    // The test depends only on the row, so every column of that row is skipped
                    // alike.
                    if (intOffset >= rsTarget.Rows.Count)
                    {
                        continue;
                    }

                    rsTarget[intOffset, intColumnCur] = rsTarget[intRowCur, intColumnCur];
                }
            }
        }

        /// <summary>
        /// Copies the range onto the block Width columns to its left, skipping columns whose target
        /// index would be negative.
        /// </summary>
        public static void RangeDuplicateToLeft(this IReportSource rsTarget, CellRect crRange)
        {
            for (var intColumnCur = crRange.RightColumn; intColumnCur >= crRange.LeftColumn; intColumnCur--)
            {
                var intOffset = intColumnCur - crRange.Width;
                if (intOffset < 0)
                {
                    continue;
                }

                for (var intRowCur = crRange.TopRow; intRowCur <= crRange.BottomRow; intRowCur++)
                {
                    rsTarget[intRowCur, intOffset] = rsTarget[intRowCur, intColumnCur];
                }
            }
        }

        /// <summary>
        /// Copies the range onto the block Width columns to its right, skipping columns whose
        /// target is at or past Columns.Count.
        /// </summary>
        public static void RangeDuplicateToRight(this IReportSource rsTarget, CellRect crRange)
        {
            for (var intColumnCur = crRange.LeftColumn; intColumnCur <= crRange.RightColumn; intColumnCur++)
            {
                var intOffset = intColumnCur + crRange.Width;

                if (intOffset >= rsTarget.Columns.Count)
                {
                    continue;
                }

                for (var intRowCur = crRange.TopRow; intRowCur <= crRange.BottomRow; intRowCur++)
                {
                    rsTarget[intRowCur, intOffset] = rsTarget[intRowCur, intColumnCur];
                }
            }
        }

        /// <summary>
        /// In each column of the range, values move down by intAmount. The bottom intAmount values
        /// either drop out, or with bRotate wrap round to the top; without bRotate the top
        /// intAmount cells become null. If intAmount is larger than the range height, the saved and
        /// written rows reach outside the range.
        /// </summary>
        public static void RangeShiftDown(this IReportSource rsTarget, CellRect crRange, bool bRotate, int intAmount)
        {
            string[] arrVar = null;
            if (bRotate)
            {
                arrVar = new string[intAmount];
            }

            for (var intColumnCur = crRange.LeftColumn; intColumnCur <= crRange.RightColumn; intColumnCur++)
            {
                if (arrVar != null)
                {
                    for (var intRowCur = 0; intRowCur < intAmount; intRowCur++)
                    {
                        // arrVar[i] holds the row i places above the bottom: for rows a b c d e
                        // and amount 2, arrVar is e, d.
                        arrVar[intRowCur] = rsTarget[crRange.BottomRow - intRowCur, intColumnCur];
                    }
                }

                // Runs bottom up so each source row is read before the shift overwrites it.
                for (var intRowCur = crRange.BottomRow; intRowCur >= crRange.TopRow + intAmount; intRowCur--)
                {
                    rsTarget[intRowCur, intColumnCur] = rsTarget[intRowCur - intAmount, intColumnCur];
                }

                for (var intRowCur = intAmount - 1; intRowCur >= 0; intRowCur--)
                {
                    // arrVar[i] goes to row TopRow + amount - 1 - i, which restores the old order:
                    // e goes to row 1 and d to row 0, giving d e a b c.
                    rsTarget[crRange.TopRow + (intAmount - intRowCur - 1), intColumnCur] = arrVar == null ? null : arrVar[intRowCur];
                }
            }
        }

        /// <summary>
        /// Mirror of RangeShiftDown: values move up by intAmount. With bRotate the top intAmount
        /// values wrap to the bottom; without it the bottom cells become null. Rows a b c d e
        /// shifted up 2 with rotation become c d e a b.
        /// </summary>
        public static void RangeShiftUp(this IReportSource rsTarget, CellRect crRange, bool bRotate, int intAmount)
        {
            string[] arrVar = null;
            if (bRotate)
            {
                arrVar = new string[intAmount];
            }

            for (var intColumnCur = crRange.LeftColumn; intColumnCur <= crRange.RightColumn; intColumnCur++)
            {
                if (arrVar != null)
                {
                    for (var intRowCur = 0; intRowCur < intAmount; intRowCur++)
                    {
                        arrVar[intRowCur] = rsTarget[crRange.TopRow + intRowCur, intColumnCur];
                    }
                }

                // Runs top down so each row is read before it is overwritten.
                for (var intRowCur = crRange.TopRow; intRowCur <= crRange.BottomRow - intAmount; intRowCur++)
                {
                    rsTarget[intRowCur, intColumnCur] = rsTarget[intRowCur + intAmount, intColumnCur];
                }

                for (var intRowCur = 0; intRowCur < intAmount; intRowCur++)
                {
                    // The i-th saved top value lands at row BottomRow - amount + 1 + i, keeping
                    // its order.
                    rsTarget[crRange.BottomRow - (intAmount - intRowCur - 1), intColumnCur] = arrVar == null ? null : arrVar[intRowCur];
                }
            }
        }

        /// <summary>
        /// Same as RangeShiftDown, applied along each row: values move right by intAmount, and the
        /// rightmost intAmount cells either wrap to the left edge or become null.
        /// </summary>
        public static void RangeShiftRight(this IReportSource rsTarget, CellRect crRange, bool bRotate, int intAmount)
        {
            string[] arrVar = null;
            if (bRotate)
            {
                arrVar = new string[intAmount];
            }

            for (var intRowCur = crRange.TopRow; intRowCur <= crRange.BottomRow; intRowCur++)
            {
                if (arrVar != null)
                {
                    for (var intColumnCur = 0; intColumnCur < intAmount; intColumnCur++)
                    {
                        arrVar[intColumnCur] = rsTarget[intRowCur, crRange.RightColumn - intColumnCur];
                    }
                }

                // Runs right to left so each source is read before it is overwritten.
                for (var intColumnCur = crRange.RightColumn; intColumnCur >= crRange.LeftColumn + intAmount; intColumnCur--)
                {
                    rsTarget[intRowCur, intColumnCur] = rsTarget[intRowCur, intColumnCur - intAmount];
                }

                for (var intColumnCur = 0; intColumnCur < intAmount; intColumnCur++)
                {
                    // arrVar[0], the old rightmost value, lands at LeftColumn + amount - 1, so the
                    // wrapped values keep their order.
                    var intColumn = crRange.LeftColumn + (intAmount - intColumnCur - 1);
                    rsTarget[intRowCur, intColumn] = arrVar == null ? null : arrVar[intColumnCur];
                }
            }
        }

        /// <summary>
        /// Same as RangeShiftUp, applied along each row: values move left, and the leftmost
        /// intAmount cells either wrap to the right edge or become null.
        /// </summary>
        public static void RangeShiftLeft(this IReportSource rsTarget, CellRect crRange, bool bRotate, int intAmount)
        {
            string[] arrVar = null;
            if (bRotate)
            {
                arrVar = new string[intAmount];
            }

            for (var intRowCur = crRange.TopRow; intRowCur <= crRange.BottomRow; intRowCur++)
            {
                if (arrVar != null)
                {
                    for (var intColumnCur = 0; intColumnCur < intAmount; intColumnCur++)
                    {
                        arrVar[intColumnCur] = rsTarget[intRowCur, crRange.LeftColumn + intColumnCur];
                    }
                }

                for (var intColumnCur = crRange.LeftColumn; intColumnCur <= crRange.RightColumn - intAmount; intColumnCur++)
                {
                    rsTarget[intRowCur, intColumnCur] = rsTarget[intRowCur, intColumnCur + intAmount];
                }

                for (var intColumnCur = 0; intColumnCur < intAmount; intColumnCur++)
                {
                    // arrVar[i] goes to column RightColumn - amount + 1 + i.
                    var intColumn = crRange.RightColumn - (intAmount - intColumnCur - 1);
                    rsTarget[intRowCur, intColumn] = arrVar == null ? null : arrVar[intColumnCur];
                }
            }
        }

        /// <summary>
        /// Moves the block down by intAmount rows and returns true; if BottomRow + intAmount would
        /// reach Rows.Count, it returns false and changes nothing. With bRotate the cells the block
        /// covers move up into the rows it vacates; without it the vacated rows become null.
        /// Example: rows a b c d e, block rows 1 to 2, amount 2, rotate gives a d e b c. crRange
        /// itself is not updated.
        /// </summary>
        public static bool RangeMoveDown(this IReportSource rsTarget, CellRect crRange, bool bRotate, int intAmount)
        {
            string[] arrVar = null;
            if (crRange.BottomRow + intAmount >= rsTarget.Rows.Count)
            {
                return false;
            }

            if (bRotate)
            {
                arrVar = new string[intAmount];
            }

            for (var intColumnCur = crRange.LeftColumn; intColumnCur <= crRange.RightColumn; intColumnCur++)
            {
                if (arrVar != null)
                {
                    for (var intRowCur = 0; intRowCur < intAmount; intRowCur++)
                    {
                        // Saves rows BottomRow + 1 to BottomRow + amount, the cells the moved
                        // block will cover, before they are overwritten.
                        arrVar[intRowCur] = rsTarget[crRange.BottomRow + intRowCur + 1, intColumnCur];
                    }
                }

                // Runs bottom up from the block's new bottom row, so each source is read before it
                // is overwritten.
                for (var intRowCur = crRange.BottomRow + intAmount; intRowCur >= crRange.TopRow + intAmount; intRowCur--)
                {
                    rsTarget[intRowCur, intColumnCur] = rsTarget[intRowCur - intAmount, intColumnCur];
                }

                for (var intRowCur = intAmount - 1; intRowCur >= 0; intRowCur--)
                {
                    // Row TopRow + i gets the i-th saved row, so the displaced cells keep their
                    // order in the gap.
                    rsTarget[crRange.TopRow + intRowCur, intColumnCur] = arrVar == null ? null : arrVar[intRowCur];
                }
            }

            return true;
        }

        /// <summary>
        /// Moves the block up by intAmount rows; if TopRow - intAmount is below 0, it returns false
        /// and changes nothing. With bRotate the cells above the block wrap into the rows it leaves
        /// at the bottom; without it those rows become null. Rows a b c d e with block rows 3 to 4
        /// moved up 2 become a d e b c.
        /// </summary>
        public static bool RangeMoveUp(this IReportSource rsTarget, CellRect crRange, bool bRotate, int intAmount)
        {
            string[] arrVar = null;
            if (crRange.TopRow - intAmount < 0)
            {
                return false;
            }

            if (bRotate)
            {
                arrVar = new string[intAmount];
            }

            for (var intColumnCur = crRange.LeftColumn; intColumnCur <= crRange.RightColumn; intColumnCur++)
            {
                if (arrVar != null)
                {
                    for (var intRowCur = 0; intRowCur < intAmount; intRowCur++)
                    {
                        // Saves rows TopRow - amount to TopRow - 1 before the block is written
                        // over them.
                        arrVar[intRowCur] = rsTarget[crRange.TopRow - intAmount + intRowCur, intColumnCur];
                    }
                }

                for (var intRowCur = crRange.TopRow - intAmount; intRowCur <= crRange.BottomRow - intAmount; intRowCur++)
                {
                    rsTarget[intRowCur, intColumnCur] = rsTarget[intRowCur + intAmount, intColumnCur];
                }

                for (var intRowCur = 0; intRowCur < intAmount; intRowCur++)
                {
                    // Saved row i lands at BottomRow - amount + 1 + i.
                    rsTarget[crRange.BottomRow - (intAmount - intRowCur - 1), intColumnCur] = arrVar == null ? null : arrVar[intRowCur];
                }
            }

            return true;
        }

        /// <summary>
        /// Moves the block right by intAmount columns; if RightColumn + intAmount reaches
        /// Columns.Count, it returns false and changes nothing. With bRotate the columns the block
        /// covers wrap to its old left edge; without it the vacated columns become null.
        /// </summary>
        public static bool RangeMoveRight(this IReportSource rsTarget, CellRect crRange, bool bRotate, int intAmount)
        {
            string[] arrVar = null;
            if (crRange.RightColumn + intAmount >= rsTarget.Columns.Count)
            {
                return false;
            }

            if (bRotate)
            {
                arrVar = new string[intAmount];
            }

            for (var intRowCur = crRange.TopRow; intRowCur <= crRange.BottomRow; intRowCur++)
            {
                if (arrVar != null)
                {
                    for (var intColumnCur = 0; intColumnCur < intAmount; intColumnCur++)
                    {
                        // Saved in reverse: arrVar[0] is column RightColumn + amount and
                        // arrVar[amount - 1] is RightColumn + 1.
                        arrVar[intColumnCur] = rsTarget[intRowCur, crRange.RightColumn + intAmount - intColumnCur];
                    }
                }

                for (var intColumnCur = crRange.RightColumn + intAmount; intColumnCur >= crRange.LeftColumn + intAmount; intColumnCur--)
                {
                    rsTarget[intRowCur, intColumnCur] = rsTarget[intRowCur, intColumnCur - intAmount];
                }

                for (var intColumnCur = 0; intColumnCur < intAmount; intColumnCur++)
                {
                    // The write undoes the reversal: LeftColumn receives RightColumn + 1. So
                    // columns a b c d e with block 1 to 2 moved right 2 become a d e b c.
                    var intColumn = crRange.LeftColumn + (intAmount - intColumnCur - 1);
                    rsTarget[intRowCur, intColumn] = arrVar == null ? null : arrVar[intColumnCur];
                }
            }

            return true;
        }

        /// <summary>
        /// Moves the block left by intAmount columns; if LeftColumn - intAmount is below 0, it
        /// returns false and changes nothing. With bRotate the covered columns wrap to the old
        /// right edge; without it the vacated columns become null.
        /// </summary>
        public static bool RangeMoveLeft(this IReportSource rsTarget, CellRect crRange, bool bRotate, int intAmount)
        {
            string[] arrVar = null;
            if (crRange.LeftColumn - intAmount < 0)
            {
                return false;
            }

            if (bRotate)
            {
                arrVar = new string[intAmount];
            }

            for (var intRowCur = crRange.TopRow; intRowCur <= crRange.BottomRow; intRowCur++)
            {
                if (arrVar != null)
                {
                    for (var intColumnCur = 0; intColumnCur < intAmount; intColumnCur++)
                    {
                        arrVar[intColumnCur] = rsTarget[intRowCur, crRange.LeftColumn - intAmount + intColumnCur];
                    }
                }

                // Runs left to right from the new left edge, reading each source before it is
                // overwritten.
                for (var intColumnCur = crRange.LeftColumn - intAmount; intColumnCur <= crRange.RightColumn - intAmount; intColumnCur++)
                {
                    rsTarget[intRowCur, intColumnCur] = rsTarget[intRowCur, intColumnCur + intAmount];
                }

                for (var intColumnCur = 0; intColumnCur < intAmount; intColumnCur++)
                {
                    // Saved column i, taken from LeftColumn - amount + i, lands at RightColumn -
                    // amount + 1 + i, keeping its order.
                    var intColumn = crRange.RightColumn - (intAmount - intColumnCur - 1);
                    rsTarget[intRowCur, intColumn] = arrVar == null ? null : arrVar[intColumnCur];
                }
            }

            return true;
        }
    }
}
