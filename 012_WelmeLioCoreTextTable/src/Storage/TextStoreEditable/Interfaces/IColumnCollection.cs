using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Events;
using System.Collections;
using System.Collections.Generic;

namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces
    {
    /// <summary>
	/// Represents a collection of columns within a report, <see cref="Column"/>
	/// </summary>
	public interface IColumnCollection : IEnumerable<Column>
    {
		/// <summary>
		/// Gets the column at specified index.
		/// </summary>
		/// <remarks>It is not advisable to alter the column object due to dependancies.
		/// Use <see cref="ICellSource"/> interfaces to alter column propeerties.</remarks>
		Column this[int index]{ get; }

		/// <summary>
		/// Gets the number of columns in the report.
		/// </summary>
		int Count{ get; }

		/// <summary>
		/// Gets the column with the specified name.
		/// </summary>
		Column this[string name]{ get; }

		/// <summary>
		/// Determines whether the specified column is contained in the
		/// collection.
		/// </summary>
		/// <param name="colFind">The column to find.</param>
		/// <returns><c>True</c> for the<param name="colFind"/> to be found; otherwise, <c>false</c>.</returns>
		bool Contains(Column colFind);

		/// <summary>
		/// Locates a column with the specified ID.
		/// </summary>
		/// <param name="uintID">The column ID.</param>
		/// <returns>The column.</returns>
		Column FindID(uint uintID);

        /// <summary>
        /// Constains events associated with managing a columns within a table.
        /// </summary>
        event ColumnChangeEventHandler ColumnChange;
    }
}
