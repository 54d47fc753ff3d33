using System.Collections.Generic;

using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;

namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation
{
    /// <summary>
    /// Walks a rectangle row by row, starting with a column-heading row at index -1 before the data
    /// rows.
    /// </summary>
    public class CellColumnIterator : ICellIterator
    {
        private readonly CellRect _crBounds;
        private bool _bWrap;
        private Cell _cellCurrent = Cell.Empty;
        
        public CellColumnIterator(CellRect crBounds)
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
            get { return true; }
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

            set
            {
                // A heading position is clamped only by column, so its row stays -1.
                if (value.IsColumnHead)
                {
                    _cellCurrent = _crBounds.WithInColumnHead(value);
                }
                else
                {
                    _cellCurrent = _crBounds.WithIn(value);
                }
            }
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
                if (_bWrap && _cellCurrent == new Cell(_crBounds.LeftColumn, -1))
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
            if (_cellCurrent.IsColumnHead)
            {
                return _crBounds.ContainsColumn(_cellCurrent.Column);
            }

            return _crBounds.Contains(_cellCurrent);
        }

        /// <summary>
        /// Moves to the first cell available
        /// </summary>
        public void MoveFirst()
        {
            // Row -1 is the column-heading row, so enumeration begins with the headings.
            _cellCurrent = new Cell(_crBounds.LeftColumn, -1);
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

            if (colNext > _crBounds.RightColumn)
            {
                colNext = _crBounds.LeftColumn;
                // After the heading row, moving past the right column goes to the top data row
                // instead of row 0.
                if (rowNext == -1)
                {
                    rowNext = _crBounds.TopRow;
                }
                else
                {
                    rowNext++;
                }
            }

            // With wrap on, after the last cell of the bottom row the next position is the first
            // heading cell again.
            if (rowNext > _crBounds.BottomRow)
            {
                if (_bWrap)
                {
                    colNext = _crBounds.LeftColumn;
                    rowNext = -1;
                }
                else
                {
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

                // Stepping back from the top data row goes to the heading row at -1 rather than to
                // the row above the bounds.
                if (rowPrev == _crBounds.TopRow)
                {
                    rowPrev = -1;
                }
                else
                {
                    rowPrev--;
                }
            }

            // Only a step back from the heading row gets below -1, and that is the point where
            // wrapping or ending happens.
            if (rowPrev < -1)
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
            // The last position is a data cell, so it is not on the heading row.
            _cellCurrent= new Cell(_crBounds.RightColumn, _crBounds.BottomRow);
        }
    }
}
