using System;
using System.Collections.Generic;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Extensions;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;

namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation
{
    /// <summary>
    /// A collection of cells rect and a flag indicating the shape.
    /// </summary>
    /// <remarks>
    /// This class gives methods for checking if a cell is in the selection,
    /// comparing with other selections, iteration over cells.
    /// </remarks>
    public sealed class CellSelection : ICellSelection
    {
        #region Private Attributes
        /// <summary>
        /// Shape, such as cells, rows, columns.
        /// </summary>
        private readonly CellBlock.Shape _cbsBlockShape;

        /// <summary>
        /// Bounds, i.e. the cell rect.
        /// </summary>
        private CellRect _crBounds;

        /// <summary>
        /// Count of cells.
        /// </summary>
        /// <remarks>Set on construction to allow for rows and columns selection.</remarks>
        private readonly int _intCellCount;
        #endregion

        #region Constructors


        /// <summary>
        /// Create an empty selection.
        /// </summary>
        public CellSelection()
        {
            _cbsBlockShape = CellBlock.Shape.None;
            _crBounds = CellRect.Empty;
            _intCellCount = 0;
        }

        /// <summary>
        /// Create a copy.
        /// </summary>
        /// <param name="cellSelection">The source to copy.</param>
        public CellSelection(ICellSelection cellSelection)
        {
            _cbsBlockShape = cellSelection.Shape;
            _crBounds = cellSelection.Bounds;
            // The count is taken from the bounds at construction time and is not recomputed later.
            _intCellCount = _crBounds.Size;
        }

        public CellSelection(ICell cell)
        {
            // Only a plain cell is accepted. Heads and empty cells are rejected.
            if (!cell.IsCell)
            {
                throw new ArgumentException("Cell must be single.");
            }
            _cbsBlockShape = CellBlock.Shape.Single;
            _crBounds = new CellRect(cell, cell);
            _intCellCount = _crBounds.Size;
        }

        /// <summary>
        /// Create a selection with a defined type and rect.
        /// </summary>
        /// <param name="cbsBlockShape">The type indicator.</param>
        /// <param name="crBounds">The rectangle.</param>
        public CellSelection(CellBlock.Shape cbsBlockShape, CellRect crBounds)
        {
            _cbsBlockShape = cbsBlockShape;
            _crBounds = crBounds;
            _intCellCount = _crBounds.Size;
        }
        #endregion

        #region ICellSelection Members

        /// <summary>
        /// Gets the number of cells in the selection.  For a blocks selection this
        /// is width * height, for rows or columns this is the columns/rows count not the cells
        /// in the current buffer.
        /// </summary>
        public int CellCount
        {
           get { return _intCellCount; }
        }

        /// <summary>
        /// Gets the bounds of the selection.
        /// </summary>
        public CellRect Bounds
        {
            get { return _crBounds; }
        }

        /// <summary>
        /// Gets the shape of the selection.
        /// </summary>
        public CellBlock.Shape Shape
        {
            get { return _cbsBlockShape; }
        }

        /// <summary>
        /// Gets the block shape of the selection: None, Single, All, Block.
        /// </summary>
        public CellBlock.Shape BlockShape
        {
            get
            {
                // Keeps only the Single and Block flags and drops the Rows, Columns and All flags.
                return _cbsBlockShape & (CellBlock.Shape.Single | CellBlock.Shape.Block);
            }
        }

        /// <summary>
        /// Check if the selection is a single cell.
        /// </summary>
        /// <returns>True if a single cell.</returns>
        public bool IsSingle()
        {
            return _cbsBlockShape.IsSingle();
        }

        /// <summary>
        /// Check if the selection is a block.
        /// </summary>
        /// <returns>True if a block (width &amp; height &gt;= 2.</returns>
        public bool IsBlock()
        {
            return _cbsBlockShape.IsBlock();
        }

        /// <summary>
        /// Check if the selection is all cells, rows and columns.
        /// </summary>
        /// <returns>True if the selection is all.</returns>
        public bool IsAll()
        {
            return _cbsBlockShape.IsAll();
        }

        /// <summary>
        /// Check if the selection is for all cells within a set of rows.
        /// </summary>
        /// <returns>True if a row selection.</returns>
        public bool IsRows()
        {
            return _cbsBlockShape.IsRows();
        }

        /// <summary>
        /// Check if the selection is for all cells within a set of columns.
        /// </summary>
        /// <returns>True if a column selection.</returns>
        public bool IsColumns()
        {
            return _cbsBlockShape.IsColumns();
        }

        /// <summary>
        /// Gets a value indicating if this selection is empty.
        /// </summary>
        /// <returns>True if the selection references a block which has
        /// no cells.</returns>
        public bool IsEmpty()
        {
            return _cbsBlockShape.IsEmpty();
        }

        /// <summary>
        /// Check if a row lies within the bounds of the selection.
        /// </summary>
        /// <param name="intRow">The row index.</param>
        /// <returns>True if the row is within the bounds.</returns>
        public bool ContainsRow(int intRow)
        {
            return (intRow >= _crBounds.TopRow) && (intRow <= _crBounds.BottomRow);
        }

        public bool ContainsColumn(int intColumn)
        {
            return (intColumn >= _crBounds.LeftColumn) && (intColumn <= _crBounds.RightColumn);
        }

        /// <summary>
        /// Check if the selection contains a cell or references all cells or a set
        /// of columns or rows.
        /// </summary>
        /// <param name="intColumn">The column index.</param>
        /// <param name="intRow">The row index.</param>
        /// <returns>True if the cell is contained or referenced.</returns>
        public bool ContainsCell(int intColumn, int intRow)
        {
            // All is checked before Empty, so an All selection contains every cell whatever its
            // bounds.
            if (IsAll())
            {
                return true;
            }
            if (IsEmpty())
            {
                return false;
            }
            // Columns is checked before Rows. A selection with both flags matches on column alone.
            if (IsColumns())
            {
                return _crBounds.ContainsColumn(intColumn);
            }
            if (IsRows())
            {
                return _crBounds.ContainsRow(intRow);
            }
            return _crBounds.Contains(intColumn, intRow);
        }

        /// <summary>
        /// Create a cell block iterator.
        /// </summary>
        /// <returns>The iterator.</returns>
        public CellIterator CreateIterator()
        {
            return new CellIterator(_crBounds);
        }

        /// <summary>
        /// Create a cell block iterator that supports methods
        /// accepting a cell with a list of indexes or properties
        /// from the cell source.
        /// </summary>
        /// <returns>The iterator.</returns>
        public CellIteratorSource CreateIteratorSource(ICellSource cellSource)
        {
            return new CellIteratorSource(cellSource, _crBounds);
        }

        /// <summary>
        /// Take this selection and return a selection which
        /// is within the cell block source.
        /// </summary>
        /// <param name="cellSource">The cell block that will be selected from.</param>
        /// <returns>The selection within the cell block.</returns>
        public CellSelection CheckSelection(ICellSource cellSource)
        {
            // With no source there is nothing to clip against, so the same instance is returned,
            // not a copy.
            if (cellSource == null)
            {
                return this;
            }
            // Clipping follows the shape. Row and column selections are widened to the source's
            // full extent.
            CellRect crbAdjusted = _crBounds.ClipToShape(_cbsBlockShape, cellSource.Columns.Count, cellSource.Rows.Count);
            CellBlock.Shape csfBlockShape = _cbsBlockShape;

            // If the type was unselectable an empty rect
            //  can be created, so that must indicate an empty selection.
            switch(crbAdjusted.Size)
            {
                // No cells remain, so every count flag is cleared. The Rows and Columns flags are
                // kept.
                case 0:
                    csfBlockShape &= ~(CellBlock.Shape.Single | CellBlock.Shape.Block | CellBlock.Shape.All);
                    break;
                // Exactly one cell remains, so Single replaces Block even if the selection started
                // as a block.
                case 1:
                    csfBlockShape |= CellBlock.Shape.Single;
                    csfBlockShape &= ~CellBlock.Shape.Block;
                    break;
                default:
                    csfBlockShape &= ~CellBlock.Shape.Single;
                    csfBlockShape |= CellBlock.Shape.Block;
                    break;
            }
            return new CellSelection(csfBlockShape, crbAdjusted);
        }
        #endregion

        #region Public Static Methods

        /// <summary>
        /// Create a selection for all rows and columns, or nothing.
        /// </summary>
        /// <param name="all">True to include rows and columns, otherwise false.</param>
        /// <returns>The new selection.</returns>
        public static CellSelection AllRange(bool all)
        {
            if (!all)
            {
                return new CellSelection(CellBlock.Shape.None, CellRect.Empty);
            }
            // Bounds run from -1 to int.MaxValue, so every index is contained until the selection
            // is clipped by CheckSelection.
            return new CellSelection(CellBlock.Shape.All, new CellRect(-1, int.MaxValue, -1, int.MaxValue)); 
        }

        /// <summary>
        /// Create a column selection.
        /// </summary>
        /// <param name="column">The column index.</param>
        public static CellSelection ColumnRange(int column, int count)
        {
            // Count columns starting at column, so a column of 3 and a count of 2 give columns
            // 3..4. A count of 0 or less gives an empty column range.
            return new CellSelection(CellBlock.Shape.Columns, new CellRect(-1, int.MaxValue, column, column+count-1));
        }

        /// <summary>
        /// Create a row selection.
        /// </summary>
        /// <param name="row">The row index.</param>
        public static CellSelection RowRange(int row, int count)
        {
            // Count rows starting at row. The columns span -1 to int.MaxValue until the selection
            // is clipped.
            return new CellSelection(CellBlock.Shape.Rows, new CellRect(row, row+count-1, -1, int.MaxValue));
        }

        /// <summary>
        /// Create a cell selection.
        /// </summary>
        /// <param name="cellRect">The cell block to select.</param>
        public static CellSelection CellRange(CellRect cellRect)
        {
            return new CellSelection(cellRect.IsSingleCell() ? CellBlock.Shape.Single : CellBlock.Shape.Block, cellRect);
        }

        /// <summary>
        /// Create a selection from a cell and a block.
        /// </summary>
        /// <param name="cell">The cell to select.</param>
        /// <param name="cellRectContainer">The block to select from.</param>
        /// <returns>A selection.</returns>
        public static CellSelection FromCell(ICell cell, CellRect cellRectContainer)
        {
            // The table head is checked first, so it selects the whole container even before the
            // empty test. An empty container gives empty bounds.
            if (cell.IsTableHead)
            {
                return new CellSelection(CellBlock.Shape.All, 
                    new CellRect(0, cellRectContainer.Height - 1, 0, cellRectContainer.Width - 1));
            }
            if(cell.IsEmpty)
            {
                return new CellSelection(CellBlock.Shape.None, CellRect.Empty);
            }
            // Column and row heads select the full height or width of the container, not the
            // single head cell.
            if (cell.IsColumnHead)
            {
                return new CellSelection(
                    CellBlock.Shape.Columns,
                    new CellRect(0, cellRectContainer.Height - 1, cell.Column, cell.Column));
            }
            if (cell.IsRowHead)
            {
                return new CellSelection(
                    CellBlock.Shape.Rows,
                    new CellRect(cell.Row, cell.Row, 0, cellRectContainer.Width - 1));
            }
            return new CellSelection(CellBlock.Shape.Single, new CellRect(cell));
        }
        
        /// <summary>
        /// Create a selection from a cell only.
        /// </summary>
        /// <param name="cell">The cell to select.</param>
        /// <returns>A selection.</returns>
        public static CellSelection FromCell(ICell cell)
        {
            // The cell's kind is not checked, so a head or empty cell is still given the Single
            // shape.
            return new CellSelection(CellBlock.Shape.Single, new CellRect(cell));
        }
        
        /// <summary>
        /// Create a selection from a cell only.
        /// </summary>
        /// <param name="intColumn">The column id.</param>
        /// <param name="intRow">The row id.</param>
        /// <returns>A selection.</returns>
        public static CellSelection FromCell(int intColumn, int intRow)
        {
            return new CellSelection(CellBlock.Shape.Single, new CellRect(intColumn, intRow));
        }
        #endregion

        #region IEquatable<ICellSelection> Members

        public bool Equals(ICellSelection other)
        {
            // A null argument is never equal to this selection.
            if (other == null)
            {
                return false;
            }
            // Both the shape flags and the exact bounds must match.
            return (other.Shape == _cbsBlockShape) && _crBounds.Equals(other.Bounds);
        }

        #endregion

        #region Object Equality Overrides

        public override bool Equals(object obj)
        {
            ICellSelection b = obj as ICellSelection;
            if (b == null)
            {
                return false;
            }
            return Equals(b);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return (_cbsBlockShape.GetHashCode() * 397) ^ _crBounds.GetHashCode();
            }
        }
        #endregion

        public override string ToString()
        {
            return string.Format("{0}: {1}", _cbsBlockShape, _crBounds);
        }

        #region Operators

        public static bool operator ==(CellSelection cellLeft, CellSelection cellRight)
        {
            // The casts to object avoid recursing into this operator. Two nulls count as equal.
            if ((object)cellLeft == null)
            {
                return ((object)cellRight == null);
            }
            return (cellLeft.Equals(cellRight));
        }

        public static bool operator !=(CellSelection cellLeft, CellSelection cellRight)
        {
            if ((object)cellLeft == null)
            {
                return ((object)cellRight != null);
            }
            return (!cellLeft.Equals(cellRight));
        }

        #endregion
    }

    /// <summary>
    /// Iterate over the column heads within the bounds.
    /// </summary>
    public class ColumnIterator : Interfaces.ICellIterator
    {
        private CellRect _crBounds;
        private bool _bWrap;
        private Cell _cellCurrent = Cell.Empty;

        /// <summary>
        /// Create an instance, setting the bounds.
        /// </summary>
        public ColumnIterator(CellRect crBounds)
        {
            // The rows are fixed at -1 because only column heads are produced.
            _crBounds = new CellRect(-1, -1, crBounds.LeftColumn, crBounds.RightColumn);
        }

        /// <summary>
        /// Gets a value indicating the limits of the iteration.
        /// </summary>
        public CellRect Bounds
        {
            get { return _crBounds; }
        }

        /// <summary>
        /// Gets a value indicating if the iterator should include columns.
        /// </summary>
        public bool IncludeColumns
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a value indicating if the iterator should include cells.
        /// </summary>
        public bool IncludeCells
        {
            get { return false; }
        }
        

        /// <summary>
        /// Gets or sets a value indicating if the columns should wrap.
        /// </summary>
        public bool Wrap
        {
            get { return _bWrap; }
            set { _bWrap = value; }
        }

        /// <summary>
        /// Gets or sets the current position in the iteration.
        /// </summary>
        public Cell Position
        {
            get { return _cellCurrent; }
            // Any position set here is clamped into the column range and moved to row -1.
            set { _cellCurrent = _crBounds.WithInColumnHead(value); }
        }

        /// <summary>
        /// Obtain a collection of the cells within the iteration rect.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<Interfaces.ICell> Cells()
        {
            // If Wrap is true, MoveNext never reaches Empty and IsValid stays true, so this
            // sequence stops once the position wraps back to the left column.
            MoveFirst();
            while (IsValid())
            {
                yield return _cellCurrent;
                MoveNext();
                if (_bWrap && _cellCurrent.Column == _crBounds.LeftColumn)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Check if the iterator is still valid.
        /// </summary>
        /// <returns>True if the current position is valid.</returns>
        public bool IsValid()
        {
            // An empty cell fails this check, provided its column lies outside the bounds.
            return _crBounds.ContainsColumn(_cellCurrent.Column);
        }

        /// <summary>
        /// Move to the first column.
        /// </summary>
        public void MoveFirst()
        {
            _cellCurrent = new Cell(_crBounds.LeftColumn, -1);
        }

        /// <summary>
        /// Move to the next column.
        /// </summary>
        public void MoveNext()
        {
            // Once the iterator has left the range, it stays there until MoveFirst, MoveLast or
            // Position is used.
            if (_cellCurrent.IsEmpty)
            {
                return;
            }
            int intColumn = _cellCurrent.Column;
            intColumn++;
            if (intColumn > _crBounds.RightColumn)
            {
                // With Wrap set, stepping past the right column returns to the left column.
                // Without it, the position becomes Empty.
                if (_bWrap)
                {
                    intColumn = _crBounds.LeftColumn;
                }
                else
                {
                    _cellCurrent = Cell.Empty;
                    return;
                }
            }
            _cellCurrent = new Cell(intColumn, -1);
        }

        /// <summary>
        /// Move to the previous column.
        /// </summary>
        public void MovePrevious()
        {
            if (_cellCurrent.IsEmpty)
            {
                return;
            }
            int intColumn = _cellCurrent.Column;
            intColumn--;
            if (intColumn < _crBounds.LeftColumn)
            {
                // With Wrap set, stepping before the left column goes to the right column.
                if (_bWrap)
                {
                    intColumn = _crBounds.RightColumn;
                }
                else
                {
                    _cellCurrent = Cell.Empty;
                    return;
                }
            }
            _cellCurrent = new Cell(intColumn, -1);
        }

        /// <summary>
        /// Move to the last column.
        /// </summary>
        public void MoveLast()
        {
            _cellCurrent = new Cell(_crBounds.RightColumn, -1);
        }
    }

}
