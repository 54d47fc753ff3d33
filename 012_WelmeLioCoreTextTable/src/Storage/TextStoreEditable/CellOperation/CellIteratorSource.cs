using System.Collections.Generic;

using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;

namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation
{
    public class CellIteratorSource : CellIterator, ICellIteratorSource
    {
        private readonly ICellSource _cellSource;

        public CellIteratorSource(ICellSource cellSource)
            : base(new CellRect(cellSource))
        {
            _cellSource = cellSource;
        }

        public CellIteratorSource(ICellSource cellSource, CellRect crBounds)
            : base(crBounds.ClipTo(cellSource))
        {
            _cellSource = cellSource;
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
            get { return _cellSource.Columns[Position.Column]; }
        }

        /// <summary>
        /// A cell value in focus
        /// </summary>
        public string Value
        {
            // The cell is read by position in the source, not by column object.
            get { return _cellSource[Position.Row, Position.Column]; }

            set { _cellSource[Position.Row, Position.Column] = value; }
        }

        /// <summary>
        /// Returns an enumerator that iterates through a collection of cell values.
        /// </summary>
        public IEnumerable<string> CellValues()
        {
            MoveFirst();

            while (IsValid())
            {
                yield return this.Value;

                MoveNext();
                if (Wrap && Position == new Cell(Bounds.LeftColumn, Bounds.TopRow))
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
            for (int nColumn = Bounds.LeftColumn; nColumn <= Bounds.RightColumn; nColumn++)
            {
                yield return _cellSource.Columns[nColumn];
            }
        }

        /// <summary>
        /// Enumerationes the rows within the bounds.
        /// </summary>
        public IEnumerable<Row> Rows()
        {
            for (int nRow = Bounds.TopRow; nRow <= Bounds.BottomRow; nRow++)
            {
                yield return _cellSource.Rows[nRow];
            }
        }

        /// <summary>
        /// Iterators from rows.
        /// </summary>
        /// <param name="cellSource">The cell source.</param>
        /// <param name="startRow">The start row.</param>
        /// <param name="endRow">End row.</param>
        public static CellIteratorSource FromRows(ICellSource cellSource, int startRow, int endRow)
        {
            return new CellIteratorSource(
                cellSource,
                new CellRect(new Cell(0, startRow), new Cell(cellSource.Columns.Count, endRow)));
        }
    }
}
