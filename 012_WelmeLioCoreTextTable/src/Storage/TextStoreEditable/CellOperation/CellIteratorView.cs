using System;
using System.Collections.Generic;
using System.Linq;

using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;

namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation
{
    /// <summary>
    /// Iterates over a chosen list of columns, in list order, over a row range; column positions
    /// are indexes into that list, not into the source.
    /// </summary>
    public class CellIteratorView : ICellIteratorSource
    {
        private readonly ICellSource _cellSource;
        private readonly List<Column> _listColumns;
        private readonly int _topRow;
        private readonly int _bottomRow;
        private bool _bWrap;
        private Cell _cellCurrent = Cell.Empty;

        public CellIteratorView(ICellSource cellSource, IEnumerable<Column> enumColumns, int startRow, int endRow)
        {
            _cellSource = cellSource;

            // The columns are copied to a list when the view is built, so later changes to the
            // enumerable passed in do not affect it.
            _listColumns = enumColumns.ToList();

            // The row range is clamped to the source; for a source of 10 rows, rows -3 to 20
            // become 0 to 9. If the start row is past the end row, nothing is visited.
            _topRow = Math.Max(0, startRow);
            _bottomRow = Math.Min(endRow, cellSource.Rows.Count - 1);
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
        /// Gets the bounds of this view
        /// </summary>
        public CellRect Bounds
        {
            // The bounds start at column 0 and end at the last list index, with no regard to where
            // those columns are in the source.
            get { return new CellRect(new Cell(0, _topRow), new Cell(_listColumns.Count - 1, _bottomRow)); }
        }

        /// <summary>
        /// Gets or sets current cell index
        /// </summary>
        public Cell Position
        {
            get { return _cellCurrent; }

            set { _cellCurrent = WithIn(value); }
        }

        /// <summary>
        /// Gets the underlying cell content used.
        /// </summary>
        public ICellSource Source
        {
            get { return _cellSource; }
        }

        /// <summary>
        /// Gets the column in focus
        /// </summary>
        public Column Column
        {
            // The position's column is an index into the chosen list, so position 1 is the second
            // chosen column, wherever it sits in the source.
            get { return _listColumns[Position.Column]; }
        }

        /// <summary>
        /// A cell value in focus
        /// </summary>
        public string Value
        {
            // The value is looked up by the column object, so it reaches the right cell even when
            // the chosen columns are not next to each other in the source.
            get { return _cellSource[Position.Row, Column]; }

            set { _cellSource[Position.Row, Column] = value; }
        }

        /// <summary>
        /// Returns an enumerator that iterates through a collection of cell values.
        /// </summary>
        public IEnumerable<string> CellValues()
        {
            MoveFirst();

            while (IsValid())
            {
                yield return Value;

                MoveNext();
                if (_bWrap && _cellCurrent == new Cell(0, _topRow))
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Enumerationes the columns within the bounds.
        /// </summary>
        public IEnumerable<Column> Columns()
        {
            for (int nColumn = 0; nColumn < _listColumns.Count; nColumn++)
            {
                yield return _listColumns[nColumn];
            }
        }

        /// <summary>
        /// Enumerationes the rows within the bounds.
        /// </summary>
        public IEnumerable<Row> Rows()
        {
            for (int nRow = _topRow; nRow <= _bottomRow; nRow++)
            {
                yield return _cellSource.Rows[nRow];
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
                if (_bWrap && _cellCurrent == new Cell(0, _topRow))
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Test whether the specified cell is within the bounds.
        /// </summary>
        /// <param name="cellCheck">The cell to check.</param>
        /// <returns>
        /// true if the cell is within the bounds; otherwise false.
        /// </returns>
        public bool Contains(ICell cellCheck)
        {
            return cellCheck.Column >= 0 && cellCheck.Column < _listColumns.Count && cellCheck.Row >= _topRow && cellCheck.Row <= _bottomRow;
        }

        /// <summary>
        /// Clamps the specified cell to the bounds.
        /// </summary>
        /// <param name="cellSource">The cell to clamp.</param>
        /// <returns>The nearest cell within the bounds.</returns>
        public Cell WithIn(ICell cellSource)
        {
            int col = cellSource.Column;
            int row = cellSource.Row;

            // With an empty column list the upper limit is -1, so the column becomes -1 and
            // Contains rejects the cell.
            col = Math.Min(Math.Max(col, 0), _listColumns.Count - 1);

            row = Math.Max(row, _topRow);
            row = Math.Min(row, _bottomRow);

            return new Cell(col, row);
        }

        /// <summary>
        /// The current position is valid for the source
        /// </summary>
        /// <returns></returns>
        public bool IsValid()
        {
            return Contains(_cellCurrent);
        }

        /// <summary>
        /// Moves to the first cell available
        /// </summary>
        public void MoveFirst()
        {
            _cellCurrent = new Cell(0, _topRow);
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

            // Passing the last chosen column moves to the first column of the next row.
            if (colNext >= _listColumns.Count)
            {
                colNext = 0;
                rowNext++;
            }

            if (rowNext > _bottomRow)
            {
                if (_bWrap)
                {
                    colNext = 0;
                    rowNext = _topRow;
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

            if (colPrev < 0)
            {
                colPrev = _listColumns.Count - 1;
                rowPrev--;
            }

            if (rowPrev < _topRow)
            {
                if (_bWrap)
                {
                    colPrev = _listColumns.Count - 1;
                    rowPrev = _bottomRow;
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
            _cellCurrent= new Cell(_listColumns.Count - 1, _bottomRow);
        }
    }
}
