using WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation;
using System.Collections.Generic;

namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces
{
    /// <summary>
    /// An iterator that facilitates a range based design.
    /// </summary>
    public interface ICellIterator
    {
        /// <summary>
        /// Retrieves the overall range defined as the top left and bottom right corners.
        /// </summary>
        CellRect Bounds { get; }

        /// <summary>
        /// Retrieves the cell position currently being iterated over.
        /// </summary>
        Cell Position { get; set; }

        /// <summary>
        /// Determines whether the column cell associations should be included in the iteration.
        /// </summary>
        bool IncludeColumns { get; }

        /// <summary>
        /// Determines whether normal cells should be iterated over.
        /// </summary>
        bool IncludeCells { get; }

        /// <summary>
        /// Determines whether reaching the end should take the iterator back to the beginning.
        /// </summary>
        bool Wrap { get; set; }

        /// <summary>
        /// Enumerates the cells within the range.
        /// </summary>
        /// <returns>All cells within the range.</returns>
        IEnumerable<ICell> Cells();

        /// <summary>
        /// Determines whether the <see cref="CellIterator.Position"/> represents a valid position.
        /// </summary>
        /// <returns><c>true</c> when row and column are valid within the range; otherwise, <c>false</c>.</returns>
        bool IsValid();

        /// <summary>
        /// Moves the iterator to the first cell in the range.
        /// </summary>
        void MoveFirst();

        /// <summary>
        /// Moves the iterator to the next cell position
        /// </summary>
        void MoveNext();

        /// <summary>
        /// Moves the iterator to the previous cell position.
        /// </summary>
        void MovePrevious();

        /// <summary>
        /// Moves the iterator to the last cell in the range.
        /// </summary>
        void MoveLast();
    }

    /// <summary>
    /// An iterator that facilitates cell level access with direct values.
    /// </summary>
    public interface ICellIteratorSource : ICellIterator
    {
        /// <summary>
        /// Retrieves the base source for the iterator.
        /// </summary>
        ICellSource Source { get; }

        /// <summary>
        /// Retrieves the current <see cref="Column"/> based on the column component of the <see cref="ICellIterator.Position"/>.
        /// </summary>
        /// <remarks>When accessing the column object, the column object must be within the <see cref="ICellSource.Columns"/> and accessed from that object not
        /// the Key property of this object.
        /// </remarks>
        Column Column { get; }

        /// <summary>
        /// Gets or sets the value at the current <see cref="ICellIterator.Position"/>.
        /// </summary>
        /// <value>The value of the cell at the current cell position. When the value no longer references a cell, nothing is returned.</value>
        string Value { get; set; }

        /// <summary>
        /// Enumerates the values of the cells within the range.
        /// </summary>
        /// <remarks>Order is based on <c>row, column</c> and thus will advance to the next row after the 
        /// maximum column boundry is reached.</remarks>
        /// <returns>All cells within the range.</returns>
        IEnumerable<string> CellValues();

        /// <summary>
        /// Enumerates the value of the <see cref="Column"/> within the range.
        /// </summary>
        /// <remarks>Order is based on <c>row, column</c> and thus will advance to the next row after the 
        /// maximum column boundry is reached. Also, the first column is at <c>0</c>.</remarks>
        /// <returns>All <see cref="Columns"/> within the range.</returns>
        IEnumerable<Column> Columns();

        /// <summary>
        /// Enumerates the values of the <see cref="Row"/> within the range.
        /// </summary>
        /// <remarks>Order is based on <c>row, column</c> and thus will advance to the 
        /// next row after the maximum column boundry is reached. Also, the rows start at <c>0</c>.</remarks>
        /// <returns>All <see cref="Rows()"/> within the range.</returns>
        IEnumerable<Row> Rows();
    }
}
