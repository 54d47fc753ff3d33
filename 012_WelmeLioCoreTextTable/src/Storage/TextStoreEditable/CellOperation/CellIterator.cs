using System.Collections.Generic;

using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;

namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation
{
    /// <summary>
    /// Walks the data cells of a rectangle row by row, from left to right; it does not visit column
    /// headings.
    /// </summary>
    public class CellIterator : ICellIterator
    {
        private CellRect _crBounds;
        private bool _bWrap;
        private Cell _cellCurrent = Cell.Empty;
        
        public CellIterator(CellRect crBounds)
        {
            _crBounds = crBounds;
        }
        
        /// <summary>
        /// Gets the bounds of this view
        /// </summary>
        public CellRect Bounds
        {
            get { return _crBounds; }
        }

        /// <summary>
        /// Whether the iterator can return cells for the column headings
        /// </summary>
        public bool IncludeColumns
        {
            get { return false; }
        }

        /// <summary>
        /// Whether the iterator can return data cells cells
        /// </summary>
        public bool IncludeCells
        {
            get { return true; }
        }

        /// <summary>
        /// Whether the iterator should automatically wrap inside the bounds space.
        /// </summary>
        /// <value>
        ///   <c>true</c> if wrap; otherwise, <c>false</c>.
        /// </value>
        public bool Wrap
        {
            get { return _bWrap; }

            set { _bWrap = value; }
        }

        /// <summary>
        /// Gets or sets current cell index
        /// </summary>
        public Cell Position
        {
            get { return _cellCurrent; }

            set { _cellCurrent = _crBounds.WithIn(value); }
        }

        /// <summary>
        /// Returns an enumerator that iterates through a collection of cells.
        /// </summary>
        public IEnumerable<ICell> Cells()
        {
            MoveFirst();

            while (IsValid())
            {
                yield return _cellCurrent;

                MoveNext();
                // With Wrap set, MoveNext never leaves the bounds, so the sequence stops once the
                // position wraps back to the first cell.
                if (_bWrap && _cellCurrent == new Cell(_crBounds.LeftColumn, _crBounds.TopRow))
                {
                    break;
                }
            }
        }

        /// <summary>
        /// The current position is valid for the source
        /// </summary>
        /// <returns></returns>
        public bool IsValid()
        {
            return _crBounds.Contains(_cellCurrent);
        }

        /// <summary>
        /// Moves to the first cell available
        /// </summary>
        public void MoveFirst()
        {
            _cellCurrent = new Cell(_crBounds.LeftColumn, _crBounds.TopRow);
        }

        /// <summary>
        /// Moves to the next cell
        /// </summary>
        public void MoveNext()
        {
            if (_cellCurrent.IsEmpty)
            {
                return; 
            }

            int colNext = _cellCurrent.Column;
            int rowNext = _cellCurrent.Row;

            colNext++;

            // Passing the right column moves to the left column of the next row; for bounds 2 to
            // 4, the step after column 4 of row 7 is column 2 of row 8.
            if (colNext > _crBounds.RightColumn)
            {
                colNext = _crBounds.LeftColumn;
                rowNext++;
            }

            if (rowNext > _crBounds.BottomRow)
            {
                if (_bWrap)
                {
                    colNext = _crBounds.LeftColumn;
                    rowNext = _crBounds.TopRow;
                }
                else
                {
                    // Without wrap the position becomes Cell.Empty, which makes IsValid false and
                    // makes later moves do nothing.
                    _cellCurrent = Cell.Empty;
                    return; 
                }
            }

            _cellCurrent = new Cell(colNext, rowNext);
        }

        /// <summary>
        /// Moves to the previous cell
        /// </summary>
        public void MovePrevious()
        {
            if (_cellCurrent.IsEmpty)
            {
                return; 
            }

            int colPrev = _cellCurrent.Column;
            int rowPrev = _cellCurrent.Row;

            colPrev--;

            if (colPrev < _crBounds.LeftColumn)
            {
                colPrev = _crBounds.RightColumn;
                rowPrev--;
            }

            if (rowPrev < _crBounds.TopRow)
            {
                if (_bWrap)
                {
                    colPrev = _crBounds.RightColumn;
                    rowPrev = _crBounds.BottomRow;
                }
                else
                {
                    _cellCurrent = Cell.Empty;
                    return; 
                }
            }

            _cellCurrent = new Cell(colPrev, rowPrev);
        }

        /// <summary>
        /// Moves to the last cell available
        /// </summary>
        public void MoveLast()
        {
            _cellCurrent= new Cell(_crBounds.RightColumn, _crBounds.BottomRow);
        }
    }
}
