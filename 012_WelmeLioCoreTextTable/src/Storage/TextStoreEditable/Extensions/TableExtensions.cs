/*
 * Extension methods on Table that reshape its columns, write one row of values across a cell
 * range, add, insert and remove rows, drop duplicate rows, and flatten the table to text. Column
 * changes run between Columns.BeginEdit and EndEdit, and most also set HoldEvents; both are
 * released in a finally, so an exception still closes the edit. Before a column is removed, its
 * cells are removed across all rows. Only the two delete methods clear the rows when no columns
 * remain.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using WelmeLio.Core.TextTable;
using WelmeLio.Core.TextTable.Storage.Shared;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;
using WelmeLio.Core.TextTable.Storage.Shared.Storage;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Constant;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.RowManipulation;

namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Extensions
{
	public static class TableExtensions
	{

		#region Columns

		/// <summary>
		/// Each source column at index c is matched by ID in the target and is either added as a
		/// copy or updated in place, and then MoveItemTo(c) is called on it. Afterwards, columns
		/// are trimmed from the end until the count equals the source count. Unlike the delete
		/// methods, this keeps the rows even if it ends with zero columns.
		/// </summary>
		public static void ColumnsSetFrom(this Table rsTarget, DataColumnCollection<DataColumn> rcSource)
		{
			try
			{
				rsTarget.Columns.BeginEdit();
				rsTarget.Columns.HoldEvents = true;

				for (int c = 0; c < rcSource.Count; c++)
				{
					DataColumn dcSource = rcSource[c];
					Column cTarget = rsTarget.Columns.FindID(dcSource.ID);
					if (cTarget == null)
					{
						cTarget = rsTarget.Columns.AddCopy(dcSource);
					}
					else
					{
						cTarget.UpdateColumn(dcSource);
					}
					cTarget.MoveItemTo(c);
				}
				while (rsTarget.Columns.Count > rcSource.Count)
				{
					Column cTarget = rsTarget.Columns[rsTarget.Columns.Count - 1];
					// The cells go first because Cells.Remove locates them by this column and the
					// row collection.
					rsTarget.Cells.Remove(cTarget, rsTarget.Rows);
					rsTarget.Columns.Remove(cTarget);
				}
			}
			finally
			{
				// HoldEvents is cleared before EndEdit, in reverse of the order set at the start.
				rsTarget.Columns.HoldEvents = false;
				rsTarget.Columns.EndEdit();
			}
		}

		/// <summary>
		/// This only grows the table; a columnCount at or below the current count changes nothing.
		/// New columns have an empty name and Text type.
		/// </summary>
		public static void ColumnsExpandCount(this Table rsTarget, int columnCount)
		{
			try
			{
				rsTarget.Columns.BeginEdit();
				rsTarget.Columns.HoldEvents = true;

				while (rsTarget.Columns.Count < columnCount)
				{
					rsTarget.Columns.Add(string.Empty, TextType.Text);
				}
			}
			finally
			{
				rsTarget.Columns.HoldEvents = false;
				rsTarget.Columns.EndEdit();
			}
		}

		/// <summary>
		/// Sets column count to specified number. If we're shrinking, remove the extaneous columns
		/// </summary>
		public static void ColumnsSetCount(this Table rsTarget, int columnCount)
		{
			try
			{
				rsTarget.Columns.BeginEdit();
				rsTarget.Columns.HoldEvents = true;
				Column column;

				while (rsTarget.Columns.Count < columnCount)
				{
					column = rsTarget.Columns.Add(string.Empty, TextType.Text);
				}
				// Shrinks from the end, for example 5 columns with columnCount 3 removes index 4,
				// then index 3. A columnCount of zero or less removes every column but leaves the
				// rows.
				while (rsTarget.Columns.Count > columnCount)
				{
					column = rsTarget.Columns[rsTarget.Columns.Count - 1];
					rsTarget.Cells.Remove(column, rsTarget.Rows);
					rsTarget.Columns.Remove(column);
				}
			}
			finally
			{
				rsTarget.Columns.HoldEvents = false;
				rsTarget.Columns.EndEdit();
			}
		}

		public static void ColumnsDelete(this Table rsTarget, IEnumerable<Column> enumColumn)
		{
			try
			{
				rsTarget.Columns.BeginEdit();
				rsTarget.Columns.HoldEvents = true;

				foreach (Column c in enumColumn)
				{
					rsTarget.Cells.Remove(c, rsTarget.Rows);
					rsTarget.Columns.Remove(c);
				}
			}
			finally
			{
				rsTarget.Columns.HoldEvents = false;
				rsTarget.Columns.EndEdit();
			}

			// Delete all rows, if we end up deleting all columns
			if (rsTarget.Columns.Count == 0)
				rsTarget.Rows.Clear();
		}

		/// <summary>
		/// The column is read before the edit starts, so a bad index throws before BeginEdit. This
		/// method does not set HoldEvents.
		/// </summary>
		public static void ColumnDelete(this Table rsTarget, int intIndex)
		{
			Column column = rsTarget.Columns[intIndex];
			try
			{
				rsTarget.Columns.BeginEdit();

				rsTarget.Cells.Remove(column, rsTarget.Rows);
				rsTarget.Columns.Remove(column);
			}
			finally
			{
				rsTarget.Columns.EndEdit();
			}
			// Delete all rows, if we end up deleting all columns
			if (rsTarget.Columns.Count == 0)
				rsTarget.Rows.Clear();
		}

		#endregion

		#region Ranges

		/// <summary>
		/// aobjValue is indexed by column offset from LeftColumn, and the same values go into every
		/// row. Example: columns 2 to 3 with {"a", ""} and emptyTransparent true writes "a" to
		/// column 2 of each row and leaves column 3 as it was.
		/// </summary>
		public static void RangeSetValues(this Table rsTarget, CellRect crRange, string[] aobjValue, bool emptyTransparent)
		{
			for (int r = crRange.TopRow; r <= crRange.BottomRow; r++)
			{
				for (int c = crRange.LeftColumn; c <= crRange.RightColumn; c++)
				{
					string svalue = aobjValue[c - crRange.LeftColumn];

					if (!(emptyTransparent && string.IsNullOrEmpty(svalue)))
					{
						rsTarget[r, c] = svalue;
					}
				}
			}
		}

		#endregion

		#region Rows

		public static bool RowInRange(this Table rsTarget, int intRow)
		{
			return ((intRow >= 0) && (intRow < rsTarget.Rows.Count));
		}

		public static void RowsDelete(this Table rsTarget, ICellIteratorSource crRange)
		{
			// The rows are copied into a list first, so the removal does not happen while crRange
			// is being enumerated.
			List<Row> lstRows = crRange.Rows().ToList();
			rsTarget.Rows.RemoveBlock(lstRows, true);
		}

		public static void RowsInsert(this Table rsTarget, int intRowOffset, ICellSource dcSource)
		{
			// One buffer, sized to the source's column count, is passed to GetValues for every
			// source row.
			string[] aValue = new string[dcSource.Columns.Count];
			for (int r = 0; r < dcSource.Rows.Count; r++)
			{
				Row rowSource = dcSource.Rows[r];

				Row rowTarget = rsTarget.CreateRow();
				rowTarget.SetValues(rowSource.GetValues(aValue));
				// Post-incrementing the offset keeps the source rows in their original order after
				// the insertion point.
				rsTarget.Rows.Insert(intRowOffset++, rowTarget);
			}
		}

		public static void RowsInsertBlank(this Table rsTarget, int intCount)
		{
			// Add blank rows at end
			for (int r = 0; r < intCount; r++)
			{
				Row rowTarget = rsTarget.CreateRow();
				rsTarget.Rows.Add(rowTarget);
			}
		}

		public static void RowsInsertBlank(this Table rsTarget, int intPosition, int intCount)
		{
			// Insert blank rows at the given position
			for (int r = 0; r < intCount; r++)
			{
				Row rowTarget = rsTarget.CreateRow();
				// Each blank row is inserted at the same index, so the whole block starts at
				// intPosition.
				rsTarget.Rows.Insert(intPosition, rowTarget);
			}
		}

		/// <summary>
		/// Add rows with random values
		/// </summary>
		/// <param name="rsTarget"></param>
		/// <param name="intCount"></param>
		public static void RowsInsertRandom(this Table rsTarget, int intCount)
		{
			Row rowTarget;
			Column colTarget;

			// The seed is the clock tick count truncated to int.
			Random random = new Random((int)DateTime.Now.Ticks);
			for (int r = 0; r < intCount; r++)
			{
				rowTarget = rsTarget.CreateRow();
				rsTarget.Rows.Add(rowTarget);
				// Add appends the row, so its index is the last one.
				int rowIndex = rsTarget.Rows.Count - 1;
				for (int c = 0; c < rsTarget.Columns.Count; c++)
				{
					colTarget = rsTarget.Columns[c];

					rsTarget.SetValue(rowIndex, colTarget, colTarget.RandomValue(random));
				}
			}
		}

		#endregion

		#region Misc

		/// <summary>
		/// Rows are compared through a RowAccessor over all columns, using the matchCase and
		/// ignoreSymbols flags and the current culture. Scanning top-down keeps the first row of
		/// each equal group and collects later ones. They are removed in one block afterwards, so
		/// indices stay valid during the scan.
		/// </summary>
		public static void RemoveDuplicateRows(this Table rsTarget, bool matchCase, bool ignoreSymbols)
		{
			int r0, r1;
			RowAccessor tcRowColAccessor;
			HashSet<RowCompRef> setDistinctRow = new HashSet<RowCompRef>();
			RowCompRef idrow;
			Row rowSource;
			List<Row> aRemove = new List<Row>();
			CultureInfo culture = CultureInfo.CurrentCulture;

			tcRowColAccessor = new RowAccessor(rsTarget.Columns.ToArray(), matchCase, ignoreSymbols, culture);
			for (r0 = 0, r1 = rsTarget.Rows.Count - 1; r0 <= r1; r0++)
			{
				rowSource = rsTarget.Rows[r0];

				idrow = new RowCompRef(tcRowColAccessor, rowSource);

				if (setDistinctRow.Contains(idrow)) // true
				{      // second instance of value
					aRemove.Add(rowSource);
				}
				else        // false
				{   // First instance of value
					setDistinctRow.Add(idrow);
				}
			}
			rsTarget.Rows.RemoveBlock(aRemove, true);
		}

		/// <summary>
		/// Cells are joined with "|" and rows with a line break, with no trailing break and no
		/// escaping. A 2x2 table of a, b / c, d gives "a|b", a newline, then "c|d". A table with no
		/// rows gives an empty string.
		/// </summary>
		public static string CompileToString(this Table rsTarget)
		{
			StringBuilder strSource = new StringBuilder();
			{
				string strCell;
				for (int r = 0; r < rsTarget.Rows.Count; r++)
				{
					if (r > 0)
					{
						strSource.AppendLine();
					}
					for (int c = 0; c < rsTarget.Columns.Count; c++)
					{
						strCell = rsTarget.GetValue(r, c);

						if (c > 0)
						{
							strSource.Append("|");
						}
						strSource.Append(strCell);
					}
				}
			}
			return strSource.ToString();
		}

		#endregion

	}
}
