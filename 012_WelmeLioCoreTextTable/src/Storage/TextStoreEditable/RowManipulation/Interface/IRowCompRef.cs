using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;
using System;

namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.RowManipulation.Interface
{
	/// <summary>
	/// A representation of a row comparison reference that is used for performance when performing sorting and
	/// other similar such row based operations.
	/// </summary>
	public interface IRowCompRef
	{
		/// <summary>
		/// Gets the <see cref="Row"/> for this context.
		/// </summary>
		Row Row { get; }

		/// <summary>
		/// Gets the total number of values in this comparison reference.
		/// </summary>
		int Count { get; }

		/// <summary>
		/// Returns the raw text at the given index, while GetValue returns the comparable value
		/// used for sorting.
		/// </summary>
		string GetText(int index);
		IComparable GetValue(int index);

		/// <summary>
		/// Gets the hashcode of the row reference.
		/// </summary>
		int HashCode { get; }
	}
}
