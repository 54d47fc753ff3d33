using WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation;
using System;

namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces
{
    /// <summary>
    /// Describes the cells currently selected, their bounding rectangle and their shape.
    /// </summary>
    public interface ICellSelection
    {
        /// <summary>
        /// Gets the number of cells selected.
        /// </summary>
        int CellCount { get; }

        /// <summary>
        /// The rectangle spanned by the selection; it may include cells that are not selected.
        /// </summary>
        CellRect Bounds { get; }

        /// <summary>
        /// Gets the <see cref="CellRect.Shape"/> of the <see cref="Bounds"/>.
        /// </summary>
        CellBlock.Shape Shape { get; }

        /// <summary>
        /// Gets the <see cref="CellRect.Shape"/> of the <see cref="Bounds"/>.
        /// </summary>
        CellBlock.Shape BlockShape { get; }

        /// <summary>
        /// Determines whether the current selection if an <see cref="SelectionType.Single"/> cell.
        /// </summary>
        bool IsSingle();

        /// <summary>
        /// Determines whether the current selection is composed of zero, one, or more cells within a single continuing
        /// boundary. This block will encompases empty cells. To determine if all cells within the block are selected,
        /// use the <c>BlockShape</c> property and test against <see cref="CellBlock.Shape.Filled"/>.
        /// </summary>
        bool IsBlock();

        /// <summary>
        /// Determines whether the current selection if an all cell.
        /// </summary>
        bool IsAll();

        /// <summary>
        /// Determines whether the current selection if rooted in the row header.
        /// </summary>
        bool IsRows();

        /// <summary>
        /// Determines whether the current selection if rooted in the column header.
        /// </summary>
        bool IsColumns();

        /// <summary>
        /// Determines whether the selection is empty.
        /// </summary>
        bool IsEmpty();

        /// <summary>
        /// Determines whether the <see cref="Bounds"/> contains a specifed row.
        /// An <em>All</em> selection is considered as containing all rows and columns
        /// within the report.
        /// </summary>
        /// <param name="intRow">The index of the row to look for.</param>
        /// <returns><c>true</c> if the row is contained; otherwise, <c>false</c>.</returns>
        bool ContainsRow(int intRow);
        /// <summary>
        /// Works like ContainsRow for a column index: an All selection contains every column,
        /// otherwise the column must lie within the Bounds.
        /// </summary>
        bool ContainsColumn(int intColumn);
    }
}
