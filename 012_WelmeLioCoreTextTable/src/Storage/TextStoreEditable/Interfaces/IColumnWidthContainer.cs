using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Views;
using System.Collections.Generic;

namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces
{
    /// <summary>
    /// Represents a class that holds column widths.
    /// </summary>
    /// <remarks>Due to coupling of services, the <see cref="IColumnWidthContainer"/> is separated
    /// to keep coupling of the core engine, <see cref="IReportSource"/> low without limiting
    /// the ability to mend display related issues such as column widths.</remarks>
    public interface IColumnWidthContainer
    {
        /// <summary>
        /// Gets or sets the minimum column width.
        /// </summary>
        /// <remarks>This is important as the column width for the grid may not make the
        /// columns perfectly straight if the minimum column widths are not defined.</remarks>
        int MinColumnWidth { get; set; }

        /// <summary>
        /// Gets or sets the maximum column width.
        /// </summary>
        int MaxColumnWidth { get; set; }

        /// <summary>
        /// Gets the width of the specified column or <c>null</c> when the column is not found.
        /// </summary>
        /// <param name="columnIndex">The column in which the width is retrieved.</param>
        /// <returns>The width of the column for display in a gird or <c><b>null</b></c>.</returns>
        int? GetGridWidth(Column columnIndex);

        /// <summary>
        /// Returns an enumerable of widths, in order, by the columns.
        /// </summary>
        /// <returns>A list of widths corresponding to the columns in order.</returns>
        IEnumerable<int?> GetGridWidths();

        /// <summary>
        /// Sets the width of the specified column and returns <c>true</c> if the column was found.
        /// </summary>
        /// <param name="columnIndex">The column in which to set the width.</param>
        /// <param name="intWidth">The width.</param>
        /// <returns><c>True</c> for the column as specified in<paramref name="columnIndex"/> to be found;
        /// otherwise, <c>false</c>.</returns>
        bool SetGridWidth(Column columnIndex, int intWidth);

        /// <summary>
        /// Sets one width to affect multiple columns in a single operation.
        /// </summary>
        /// <param name="columns">The columns to be resized to the same width.</param>
        /// <param name="intWidth">The width to set to all columns in <paramref name="columns"/>.</param>
        /// <returns><c>True</c> for the widths to be adjusted; otherwise, <c>false</c> something possibly failed.</returns>
        bool SetGridWidths(IEnumerable<Column> columns, int intWidth);
    }
}
