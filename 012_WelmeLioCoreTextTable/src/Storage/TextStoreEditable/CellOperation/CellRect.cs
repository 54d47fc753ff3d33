using System;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Extensions;

namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation
{
    /// <summary>
    /// Immutable inclusive cell rectangle. Any rectangle with bottom &lt; top or right &lt; left
    /// counts as empty. Width and Height never go below 0.
    /// </summary>
    public struct CellRect
    {
        #region Private Attributes

        /// <summary>
        /// Top row.
        /// </summary>
        private readonly int _intTopRow;

        /// <summary>
        /// Bottom row.
        /// </summary>
        private readonly int _intBottomRow;

        /// <summary>
        /// Left column.
        /// </summary>
        private readonly int _intLeftColumn;

        /// <summary>
        /// Right column.
        /// </summary>
        private readonly int _intRightColumn;

        #endregion

        #region Constructors

        public CellRect(CellRect cellRect)
        {
            _intTopRow = cellRect._intTopRow;
            _intBottomRow = cellRect._intBottomRow;
            _intLeftColumn = cellRect._intLeftColumn;
            _intRightColumn = cellRect._intRightColumn;
        }

        /// <summary>
        /// If bottom is less than top, or right is less than left, that axis becomes (0,-1), so the
        /// rectangle reads as empty. It is not swapped into a valid range.
        /// </summary>
        public CellRect(int intTopRow, int intBottomRow, int intLeftColumn, int intRightColumn)
        {
            if (intBottomRow < intTopRow)
            {
                _intTopRow = 0;
                _intBottomRow = -1;
            }
            else
            {
                // Both bounds are already ordered here, so Min and Max keep them as given.
                _intTopRow = Math.Min(intTopRow, intBottomRow);
                _intBottomRow = Math.Max(intTopRow, intBottomRow);
            }
            if (intRightColumn < intLeftColumn)
            {
                _intLeftColumn = 0;
                _intRightColumn = -1;
            }
            else
            {
                _intLeftColumn = Math.Min(intLeftColumn, intRightColumn);
                _intRightColumn = Math.Max(intLeftColumn, intRightColumn);
            }
        }

        /// <summary>
        /// Column comes first and row second, which is the reverse of the four-argument
        /// constructor.
        /// </summary>
        public CellRect(int intColumn, int intRow)
        {
            _intTopRow = intRow;
            _intBottomRow = intRow;
            _intLeftColumn = intColumn;
            _intRightColumn = intColumn;
        }

        public CellRect(Interfaces.ICell cellTopLeft)
        {
            _intTopRow = cellTopLeft.Row;
            _intBottomRow = cellTopLeft.Row;
            _intLeftColumn = cellTopLeft.Column;
            _intRightColumn = cellTopLeft.Column;
        }

        /// <summary>
        /// The corners may be given in any order. Min and Max turn them into top-left and
        /// bottom-right, so (5,2) with (1,7) gives rows 2..7 and columns 1..5.
        /// </summary>
        public CellRect(Interfaces.ICell cellTopLeft, Interfaces.ICell cellBottomRight)
        {
            _intTopRow = Math.Min(cellTopLeft.Row, cellBottomRight.Row);
            _intBottomRow = Math.Max(cellTopLeft.Row, cellBottomRight.Row);
            _intLeftColumn = Math.Min(cellTopLeft.Column, cellBottomRight.Column);
            _intRightColumn = Math.Max(cellTopLeft.Column, cellBottomRight.Column);
        }

        /// <summary>
        /// Initialise a rectangle from a top left cell and the dimensions of a cell block.
        /// </summary>
        /// <param name="cellOffset">An offset.</param>
        /// <param name="dcSource">The cell block dimensions to apply.</param>
        public CellRect(Interfaces.ICell cellOffset, CellBlock dcSource)
        {
            _intTopRow = cellOffset.Row;
            // For a block with 0 rows, bottom becomes Row-1. That is less than top, so Height is
            // 0.
            _intBottomRow = cellOffset.Row + dcSource.Rows.Count - 1;
            _intLeftColumn = cellOffset.Column;
            // Same as rows: a block with 3 columns at Column 4 gives columns 4..6.
            _intRightColumn = cellOffset.Column + dcSource.Columns.Count - 1;
        }

        /// <summary>
        /// Initialise a rectangle from the dimensions of a cell source.
        /// </summary>
        /// <param name="rsBounds">The dimensions to use for the rectangle.</param>
        public CellRect(Interfaces.ICellSource rsBounds)
        {
            _intTopRow = 0;
            // A source with no rows or no columns gives -1 here, which makes the rectangle empty.
            _intBottomRow = rsBounds.Rows.Count - 1;
            _intLeftColumn = 0;
            _intRightColumn = rsBounds.Columns.Count - 1;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets a value indicating the top row.
        /// </summary>
        public int TopRow
        {
            get { return _intTopRow; }
        }

        /// <summary>
        /// Gets a value indicating the bottom row.
        /// </summary>
        public int BottomRow
        {
            get { return _intBottomRow; }
        }

        /// <summary>
        /// Gets a value indicating the left column.
        /// </summary>
        public int LeftColumn
        {
            get { return _intLeftColumn; }
        }

        /// <summary>
        /// Gets a value indicating the right column.
        /// </summary>
        public int RightColumn
        {
            get { return _intRightColumn; }
        }

        /// <summary>
        /// Gets the number of cells in the rect, which may be 0 or (Columns*Rows).
        /// </summary>
        public int Size
        {
            // This is 0 when either axis is empty, because Width and Height clamp at 0.
            get { return Width * Height; }
        }

        /// <summary>
        /// Gets the number of columns in the rect (max(right-left+1,0)).
        /// </summary>
        public int Width
        {
            // Right and left are inclusive, so columns 2..4 give a Width of 3. The empty form
            // (0,-1) gives 0.
            get { return Math.Max(_intRightColumn - _intLeftColumn + 1, 0); }
        }

        /// <summary>
        /// Gets the number of rows in the rect (max(bottom-top+1,0)).
        /// </summary>
        public int Height
        {
            get { return Math.Max(_intBottomRow - _intTopRow + 1, 0); }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Indcates if this selection is identifying one cell - not empty,
        /// not row, not column.
        /// </summary>
        public bool IsSingleCell()
        {
            return (Width == 1) && (Height == 1);
        }

        /// <summary>
        /// Gets a value indicating if this bounds represents is empty.
        /// </summary>
        /// <returns>True if contains no cells.</returns>
        public bool IsEmpty()
        {
            return (Width == 0) || (Height == 0);
        }

        /// <summary>
        /// Check if a cell is in the cell block.
        /// </summary>
        /// <param name="cellCheck">The cell to check.</param>
        /// <returns>True if contained.</returns>
        public bool Contains(Interfaces.ICell cellCheck)
        {
            return (cellCheck.Column >= _intLeftColumn) && (cellCheck.Column <= _intRightColumn) &&
                (cellCheck.Row >= _intTopRow) && (cellCheck.Row <= _intBottomRow);
        }

        /// <summary>
        /// Check if a cell is in the cell block.
        /// </summary>
        /// <param name="intColumn">The column index to check.</param>
        /// <param name="intRow">The row index to check.</param>
        /// <returns>True if contained.</returns>
        public bool Contains(int intColumn, int intRow)
        {
            return (intColumn >= _intLeftColumn) && (intColumn <= _intRightColumn) &&
                (intRow >= _intTopRow) && (intRow <= _intBottomRow);
        }

        /// <summary>
        /// Determine if a column lies inside the rectangle.
        /// </summary>
        /// <param name="intColumn">The column to check.</param>
        /// <returns>True if the column lies in the rectangle.</returns>
        public bool ContainsColumn(int intColumn)
        {
            return (intColumn >= _intLeftColumn) && (intColumn <= _intRightColumn);
        }

        /// <summary>
        /// Determine if a row lies in the rectangle.
        /// </summary>
        /// <param name="intRow">The row to check.</param>
        /// <returns>True if the row lies in the rectangle.</returns>
        public bool ContainsRow(int intRow)
        {
            return (intRow >= _intTopRow) && (intRow <= _intBottomRow);
        }

        /// <summary>
        /// Takes the source cell and adjust the column and row so that it is contained
        /// withing the rectangle.
        /// </summary>
        /// <param name="cellSource">The cell to adjust.</param>
        /// <returns>A new cell which is in the range of the rectangle.</returns>
        public Cell WithIn(Interfaces.ICell cellSource)
        {
            int intCol = cellSource.Column;
            int intRow = cellSource.Row;
            // Clamping applies Max first, then Min. On an empty rectangle (left 0, right -1) the
            // column therefore comes out as -1, not 0.
            int intNewCol = Math.Max(intCol, _intLeftColumn);
            intNewCol = Math.Min(intNewCol, _intRightColumn);
            intRow = Math.Max(intRow, _intTopRow);
            intRow = Math.Min(intRow, _intBottomRow);
            return new Cell(intNewCol, intRow);
        }

        /// <summary>
        /// Takes the source cell and adjust the column so that it is contained
        /// withing the rectangle columns.
        /// </summary>
        /// <param name="cellSource">The cell to adjust.</param>
        /// <returns>A new cell which has the row of the source and the column inside the rectangle.</returns>
        public Cell WithInColumn(Interfaces.ICell cellSource)
        {
            int intCol = cellSource.Column;
            int intRow = cellSource.Row;
            int intNewCol = Math.Max(intCol, _intLeftColumn);
            intNewCol = Math.Min(intNewCol, _intRightColumn);
            return new Cell(intNewCol, intRow);
        }

        /// <summary>
        /// Takes the source cell and adjust the column so that it is contained
        /// withing the rectangle columns.
        /// </summary>
        /// <param name="cellSource">The cell to adjust.</param>
        /// <returns>A new column head cell with the column inside the rectangle.</returns>
        public Cell WithInColumnHead(Interfaces.ICell cellSource)
        {
            int intCol = cellSource.Column;
            int intNewCol = Math.Max(intCol, _intLeftColumn);
            intNewCol = Math.Min(intNewCol, _intRightColumn);
            // Row -1 marks a column head rather than a data cell.
            return new Cell(intNewCol, -1);
        }

        /// <summary>
        /// Get the top left cell in this rectangle.
        /// </summary>
        public Cell TopLeftCell()
        {
            return new Cell(_intLeftColumn, _intTopRow);
        }

        /// <summary>
        /// Get the top right cell in this rectangle.
        /// </summary>
        /// <returns>The cell.</returns>
        public Cell TopRightCell()
        {
            return new Cell(_intRightColumn, _intTopRow);
        }

        /// <summary>
        /// Get the bottom left cell in this rectangle.
        /// </summary>
        /// <returns>The cell.</returns>
        public Cell BottomLeftCell()
        {
            return new Cell(_intLeftColumn, _intBottomRow);
        }

        /// <summary>
        /// Get the bottom right cell in this rectangle.
        /// </summary>
        public Cell BottomRightCell()
        {
            return new Cell(_intRightColumn, _intBottomRow);
        }

        /// <summary>
        /// Yields cells row by row, left to right within each row. An empty rectangle yields
        /// nothing.
        /// </summary>
        public System.Collections.Generic.IEnumerator<Interfaces.ICell> Cells()
        {
            for (int nRow = _intTopRow; nRow <= _intBottomRow; nRow++)
            {
                for (int nColumn = _intLeftColumn; nColumn <= _intRightColumn; nColumn++)
                {
                    yield return new Cell(nColumn, nRow);
                }
            }
        }

        /// <summary>
        /// Create a new cell rect with a new top row, the other values being
        /// the same.
        /// </summary>
        /// <param name="intNewTop">The new top row.</param>
        /// <returns>A new cell rect.</returns>
        public CellRect UpdateTop(int intNewTop)
        {
            // This goes through the normalising constructor. A new top below the bottom gives an
            // empty rectangle on that axis, not a swapped one.
            return new CellRect(intNewTop, _intBottomRow, _intLeftColumn, _intRightColumn);
        }

        /// <summary>
        /// Create a new cell rect with a new bottom row, the other values being
        /// the same.
        /// </summary>
        /// <param name="intNewBottom">The new bottom row.</param>
        /// <returns>A new cell rect.</returns>
        public CellRect UpdateBottom(int intNewBottom)
        {
            return new CellRect(_intTopRow, intNewBottom, _intLeftColumn, _intRightColumn);
        }

        /// <summary>
        /// Create a new cell rect with a new left column, the other values being
        /// the same.
        /// </summary>
        /// <param name="intNewLeft">The new left column.</param>
        /// <returns>A new cell rect.</returns>
        public CellRect UpdateLeft(int intNewLeft)
        {
            return new CellRect(_intTopRow, _intBottomRow, intNewLeft, _intRightColumn);
        }

        /// <summary>
        /// Create a new cell rect with a new right column, the other values being
        /// the same.
        /// </summary>
        /// <param name="intNewRight">The new right column.</param>
        /// <returns>A new cell rect.</returns>
        public CellRect UpdateRight(int intNewRight)
        {
            return new CellRect(_intTopRow, _intBottomRow, _intLeftColumn, intNewRight);
        }

        /// <summary>
        /// Create a selection offset by an absolute amount.
        /// </summary>
        /// <param name="intOffset">The amount to offset, may be negative.</param>
        /// <returns>The new offset cell.</returns>
        public CellRect MoveVirtical(int intOffset)
        {
            // Both edges shift by the same amount, so the size is kept. For example, rows 2..4
            // moved by -3 give rows -1..1. Negative rows are not clipped here.
            return new CellRect(_intTopRow + intOffset, _intBottomRow + intOffset,
                _intLeftColumn, _intRightColumn);
        }

        /// <summary>
        /// Create a selection offset by an absolute amount.
        /// </summary>
        /// <param name="intOffset">The amount to offset, may be negative.</param>
        /// <returns>The new offset cell.</returns>
        public CellRect MoveHorizontal(int intOffset)
        {
            return new CellRect(
                _intTopRow, _intBottomRow,
                _intLeftColumn + intOffset, _intRightColumn + intOffset);
        }


        /// <summary>
        /// Create a new rectangle that is clipped to within a source of cells, if part or
        /// all of the selection lies off the source.
        /// </summary>
        /// <param name="rsBounds">The dimensions to clip to.</param>
        /// <returns>A new rectangle.</returns>
        public CellRect ClipTo(Interfaces.ICellSource rsBounds)
        {
            return ClipTo(rsBounds.Columns.Count, rsBounds.Rows.Count);
        }

        /// <summary>
        /// Only the other rectangle's Width and Height are used as counts. Its position is ignored.
        /// </summary>
        public CellRect ClipTo(CellRect rsBounds)
        {
            return ClipTo(rsBounds.Width, rsBounds.Height);
        }

        /// <summary>
        /// Each edge is clamped into 0..count-1 separately. A rectangle lying entirely beyond the
        /// edge therefore collapses onto the last row or column instead of becoming empty. For
        /// example, columns 10..12 with a count of 5 give 4..4.
        /// </summary>
        public CellRect ClipTo(int columnCount, int rowCount)
        {
            int nTop;
            int nBottom;
            // A count of 0 or less gives an empty axis, because there is no valid index to clamp
            // to.
            if (rowCount <= 0)
            {
                nTop = 0;
                nBottom = -1;
            }
            else
            {
                nTop = Math.Min(rowCount - 1, _intTopRow);
                nTop = Math.Max(0, nTop);
                nBottom = Math.Min(rowCount - 1, _intBottomRow);
                nBottom = Math.Max(0, nBottom);
            }

            int nLeft;
            int nRight;
            if (columnCount <= 0)
            {
                nLeft = 0;
                nRight = -1;
            }
            else
            {
                nLeft = Math.Min(columnCount - 1, _intLeftColumn);
                nLeft = Math.Max(0, nLeft);
                nRight = Math.Min(columnCount - 1, _intRightColumn);
                nRight = Math.Max(0, nRight);
            }
            return new CellRect(nTop, nBottom, nLeft, nRight);
        }

        /// <summary>
        /// Clip this cell rect to the count of columns and rows specified.
        /// </summary>
        /// <param name="cbsShape">One of the CellSelectionShape flags.</param>
        /// <param name="columnCount">The count of columns.</param>
        /// <param name="rowCount">The count of rows.</param>
        /// <returns>A new cell rect, clipped.</returns>
        public CellRect ClipToShape(CellBlock.Shape cbsShape, int columnCount, int rowCount)
        {
            // A shape with no selection always gives the empty rectangle, whatever the stored
            // bounds are.
            if (cbsShape.IsEmpty())
            {
                return CellRect.Empty;
            }

            if (cbsShape.IsAll())
            {
                // An All shape ignores the stored bounds and covers the whole table. If either
                // count is 0, the result is empty on that axis.
                return new CellRect(0, rowCount - 1, 0, columnCount - 1);
            }
            int nTop;
            int nBottom;
            if (rowCount <= 0)
            {
                nTop = 0;
                nBottom = -1;
            }
            else
            {
                nTop = Math.Min(rowCount - 1, _intTopRow);
                nTop = Math.Max(0, nTop);
                nBottom = Math.Min(rowCount - 1, _intBottomRow);
                nBottom = Math.Max(0, nBottom);
            }
            int nLeft;
            int nRight;
            if (columnCount <= 0)
            {
                nLeft = 0;
                nRight = -1;
            }
            else
            {
                nLeft = Math.Min(columnCount - 1, _intLeftColumn);
                nLeft = Math.Max(0, nLeft);
                nRight = Math.Min(columnCount - 1, _intRightColumn);
                nRight = Math.Max(0, nRight);
            }
            // Column and row shapes are widened after clipping, so their full extent comes from
            // the counts rather than from the stored bounds. If both flags are set, the result
            // covers the whole table.
            if (cbsShape.IsColumns())
            {
                nTop = 0;
                nBottom = rowCount - 1;
            }
            if (cbsShape.IsRows())
            {
                nLeft = 0;
                nRight = columnCount - 1;
            }
            return new CellRect(nTop, nBottom, nLeft, nRight);
        }

        /// <summary>
        /// Only columns are clipped. Rows are kept as they are, even if they lie outside the
        /// source. With 0 columns the right edge becomes -1, so the result is empty.
        /// </summary>
        public CellRect ClipWidthTo(Interfaces.ICellSource rsBounds)
        {
            int nLeft = Math.Min(rsBounds.Columns.Count - 1, _intLeftColumn);
            nLeft = Math.Max(0, nLeft);
            int nRight = Math.Max(0, _intRightColumn);
            nRight = Math.Min(rsBounds.Columns.Count - 1, nRight);
            return new CellRect(_intTopRow, _intBottomRow, nLeft, nRight);
        }


        #endregion

        #region Public Static Properties
        /// <summary>
        /// Zero width and zero height. Constructors that reject inverted input produce this same
        /// (0,-1) form.
        /// </summary>
        public static readonly CellRect Empty = new CellRect(0, -1, 0, -1);
        #endregion

        #region Operators


        public static bool operator ==(CellRect crLeft, CellRect crRight)
        {
            return (crLeft.Equals(crRight));
        }

        public static bool operator !=(CellRect crLeft, CellRect crRight)
        {
            return (!crLeft.Equals(crRight));
        }

        #endregion

        #region Public Override Methods

        public override string ToString()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append("[(");
            sb.Append(_intLeftColumn);
            sb.Append(",");
            sb.Append(_intTopRow);
            sb.Append("):(");
            sb.Append(_intRightColumn);
            sb.Append(",");
            sb.Append(_intBottomRow);
            sb.Append(")]");
            return sb.ToString();
        }

        #endregion

        #region IEquatable<CellRect> Members


        /// <summary>
        /// Compares the raw edges. Two empty rectangles with different stored edges are therefore
        /// not equal.
        /// </summary>
        public bool Equals(CellRect other)
        {
            return (_intTopRow == other._intTopRow)
                && (_intBottomRow == other._intBottomRow)
                && (_intLeftColumn == other._intLeftColumn)
                && (_intRightColumn == other._intRightColumn);
        }

        #endregion

        #region Object Equality Overrides

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            // Only an exact CellRect matches, so boxed objects of other types are never equal.
            if (obj.GetType() != typeof(CellRect)) return false;
            return Equals((CellRect)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int result = _intTopRow;
                result = (result * 397) ^ _intBottomRow;
                // Left and right are combined with plain XOR. Equal rectangles always hash alike,
                // but different rectangles may collide.
                result = result ^ _intLeftColumn;
                result = result ^ _intRightColumn;
                return result;
            }
        }
        #endregion
    }

}
