using System;

namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces
{
	// Designer Cell Interface
	/// <summary>
	/// Represents a cell in the designer.
	/// 
	/// A cell has absolute coordinates in the table equal to the
	/// count of cells less than itself and less than itself in
	/// comparison order as defined in <see cref="IComparable.CompareTo(Object)" />.
	/// </summary>
	/// <remarks>Although a <see cref="Cell"/> is identified by two properties defined in this interface, it is consider one discrete entity for many purposes.
	/// These include:
	/// <list type="number">
	/// <item>Identifiers are not affected by insertion or deletion of other rows and columns.</item>
	/// <item>Row and column adjustments to coordinates are handled internally.</item>
	/// </list></remarks>
	public interface ICell : IComparable
	{

		/// <summary>
		/// Gets the column coordinate of the cell within the <see cref="IReportSource"/>.
		/// </summary>
		int Column { get; }

		/// <summary>
		/// Gets the <c>row</c> position of the cell within the <see cref="IReportSource"/>.
		/// </summary>
		int Row { get; }

		/// <summary>
		/// Determines whether the particular <see cref="ICell"/> represents
		/// a genuine cell within the table. 
		/// </summary>
		bool IsCell { get; }

		/// <summary>
		/// Determines whether the particular <see cref="ICell"/> represents
		/// a row header.
		/// </summary>
		bool IsRowHead { get; }

		/// <summary>
		/// Determines whether the particular <see cref="ICell"/> represents
		/// a column header.
		/// </summary>
		bool IsColumnHead { get; }

		/// <summary>
		/// Determines whether the particular <see cref="ICell"/> represents
		/// the corner cell at <c>[1, 1]</c> which can be used to represent 
		/// a reference to the entire table, all row headers, or all column headers.
		/// </summary>
		bool IsTableHead { get; }

		/// <summary>
		/// Determines whether the <see cref="ICell"/> is empty, 
		/// representing a null reference.
		/// </summary>
		bool IsEmpty { get; }

		/// <summary>
		/// Tests to see if the particular <see cref="ICell"/> is the same as the one in the supplied coordinates.
		/// </summary>
		/// <param name="row">The row coordinate of the cell to which this one is to be test for match.</param>
		/// <param name="col">The column coordinate of the cell to which this one is to be test for match.</param>
		/// <returns><c>true</c> if only if this <see cref="ICell"/> represents the same
		/// coordinates as the two coordinates supplied.</returns>
		bool TestCell(int row, int col);
	}
}
