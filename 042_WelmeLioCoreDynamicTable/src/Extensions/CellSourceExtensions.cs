using System;
using System.Collections.Generic;
using System.Linq;
using WelmeLio.Core.DynamicTable.Interfaces;
using WelmeLio.Core.DynamicTable.ReportSource;
using WelmeLio.Core.Collections.IDCollection;

namespace WelmeLio.Core.DynamicTable.Extensions
{
	/// <summary>
	/// Helper methods for reading values from a cell source
	/// </summary>
	public static class CellSourceExtensions
	{
		/// <summary>
		/// Gets the row data.
		/// </summary>
		/// <param name="rsTarget">The rs source.</param>
		/// <param name="nRow">The n row.</param>
		/// <param name="aobjDest">The aobj source.</param>
		public static void GetRowData(this ICellSource rsTarget, int nRow, object[] aobjDest)
		{
			// Copies only as many cells as both the table and the array can hold. A shorter array
			// is filled up to its length, and a longer one keeps its extra slots untouched.
			for (int nCol = 0; nCol < rsTarget.Columns.Count && nCol < aobjDest.Length; nCol++)
			{
				aobjDest[nCol] = rsTarget[nRow, nCol];
			}
		}

		/// <summary>
		/// Gets the value.
		/// </summary>
		/// <param name="rsSource">The rs source.</param>
		/// <param name="nRow">The n row.</param>
		/// <param name="nColumn">The n column.</param>
		public static object GetValue(this ICellSource rsSource, int nRow, int nColumn)
		{
			return rsSource[nRow, nColumn];
		}

		/// <summary>
		/// Gets the value.
		/// </summary>
		/// <param name="rsSource">The rs source.</param>
		/// <param name="nRow">The n row.</param>
		/// <param name="colSource">The col source.</param>
		public static object GetValue(this ICellSource rsSource, int nRow, Column colSource)
		{
			return rsSource[nRow, colSource];
		}

		/// <summary>
		/// Gets the formated value.
		/// </summary>
		/// <param name="rsSource">The rs source.</param>
		/// <param name="nRow">The n row.</param>
		/// <param name="nColumn">The n column.</param>
		public static string GetFormatedValue(this ICellSource rsSource, int nRow, int nColumn)
		{
			Column colVar = rsSource.Columns[nColumn];
			// The column object is resolved once so that the same instance both reads the cell and
			// formats it.
			return colVar.FormatValueForDisplay(rsSource[nRow, colVar]);
		}

		/// <summary>
		/// Gets the formated value.
		/// </summary>
		/// <param name="rsSource">The rs source.</param>
		/// <param name="cellSource">The cell source.</param>
		public static string GetFormatedValue(this ICellSource rsSource, ICell cellSource)
		{
			Column colVar = rsSource.Columns[cellSource.Column];
			return colVar.FormatValueForDisplay(rsSource[cellSource.Row, colVar]);
		}

		/// <summary>
		/// Gets the formated value.
		/// </summary>
		/// <param name="rsSource">The rs source.</param>
		/// <param name="nRow">The n row.</param>
		/// <param name="colSource">The col source.</param>
		public static string GetFormatedValue(this ICellSource rsSource, int nRow, Column colSource)
		{
			return colSource.FormatValueForDisplay(rsSource[nRow, colSource]);
		}

		/// <summary>
		/// Gets the formated value.
		/// </summary>
		/// <param name="rsSource">The rs source.</param>
		/// <param name="rowSource">The row source.</param>
		/// <param name="colSource">The col source.</param>
		public static string GetFormatedValue(this ICellSource rsSource, Row rowSource, Column colSource)
		{
			return colSource.FormatValueForDisplay(rsSource[rowSource, colSource]);
		}

		/// <summary>
		/// Gets the is value empty.
		/// </summary>
		/// <param name="rsSource">The rs source.</param>
		/// <param name="nRow">The n row.</param>
		/// <param name="colSource">The col source.</param>
		public static bool IsValueEmpty(this ICellSource rsSource, int nRow, Column colSource)
		{
			return ColumnExtensions.IsEmpty(rsSource[nRow, colSource]);
		}

		/// <summary>
		/// Aligns the content.
		/// </summary>
		/// <param name="rsSource">The rs source.</param>
		/// <param name="lstRet">The LST ret.</param>
		public static void AlignContent(this ICellSource rsSource, List<Row> lstRet)
		{
			// Sorts the list into the order the rows hold in this source. The comparer is built
			// from the current row collection, so it must be rebuilt after rows move.
			IDIndexComparer64<Row> cmpVar = new IDIndexComparer64<Row>(rsSource.Rows);

			lstRet.Sort(cmpVar);
		}
	}
}
