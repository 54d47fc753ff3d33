/*
 * Extension helpers that read values from an ICellSource and check positions against its Columns
 * and Rows counts. Positions are zero-based indices. Range checks come before any indexer call in
 * the bounds tests and in MakeCellReference, which returns 0 for a position outside the source.
 * The row-data methods copy a whole row, either into an array or into a dictionary keyed by column
 * name.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;
using WelmeLio.Core.Collections.IDCollection;
namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Extensions
{
  using WelmeLio.Core.TextTable.Storage.Shared.Interface;
  using Helper;
  public static class CellSourceExtensions
  {
    public static bool ContainsColumn( this ICellSource rsSource, int nColumn)
    {
      return nColumn >= 0 && nColumn < rsSource.Columns.Count;
    }

    public static bool ContainsCell( this ICellSource rsSource, int nRow, int nColumn)
    {
      // Both indices must lie within the current counts. For example, with 3 columns and 10 rows,
      // row 9 and column 2 is contained, but column 3 is not.
      return (nColumn >= 0 && nColumn < rsSource.Columns.Count && nRow >= 0 && nRow < rsSource.Rows.Count);
    }

    public static ulong MakeCellReference( this ICellSource rsSource, ICell cell)
    {
      return rsSource.MakeCellReference( cell.Row, cell.Column);
    }

    /// <summary>
    /// A position outside the source gives 0. A position inside it combines the column ID and row
    /// ID through CellCollection._MakeCellID.
    /// </summary>
    public static ulong MakeCellReference( this ICellSource rsSource, int nRow, int nColumn)
    {
      if( nRow < 0 || nRow >= rsSource.Rows.Count)
        return 0;
      if( nColumn < 0 || nColumn >= rsSource.Columns.Count)
        return 0;
      return CellCollection._MakeCellID(rsSource.Columns[nColumn].ID, rsSource.Rows[nRow].ID);
    }

    /// <summary>
    /// Stops at the smaller of the column count and the array length, so a short array gets only
    /// the leading columns and extra array slots are left untouched.
    /// </summary>
    public static void GetRowData( this ICellSource rsTarget, int nRow, string[] aobjDest)
    {
      for( int i = 0 ; i < rsTarget.Columns.Count && i < aobjDest.Length; i++)
      {
        aobjDest[i] = rsTarget[nRow, i];
      }
    }

    /// <summary>
    /// Columns that share a DisplayName write to the same key, so the later column's value replaces
    /// the earlier one.
    /// </summary>
    public static IDictionary<string, string> GetRowData( this ICellSource rsTarget, int nRow)
    {
			Dictionary<string, string> objRet = new Dictionary<string, string>();

			Column colTarget;
      for( int i = 0 ; i < rsTarget.Columns.Count; i++)
      {
				colTarget = rsTarget.Columns[i];
        objRet[colTarget.DisplayName] = rsTarget[nRow, i];
      }
      return objRet;
    }
    
    public static string GetValue( this ICellSource rsSource, int nRow, int nColumn)
    {
      return rsSource[nRow, nColumn];
    }

    public static string GetValue( this ICellSource rsSource, int nRow, Column colSource)
    {
        return rsSource[nRow, colSource];
    }

    public static string GetValue( this ICellSource rsSource, Row rowSource, Column colSource)
    {
      return rsSource[rowSource, colSource];
    }

    public static bool IsValueEmpty( this ICellSource rsSource, int nRow, Column colSource)
    {
        return string.IsNullOrEmpty( rsSource[nRow, colSource]);
    }

		/// <summary>
		/// Sorts lstRet in place, using a comparer built from the source's Rows.
		/// </summary>
		public static void AlignContent( this ICellSource rsSource, List<Row> lstRet)
		{
			IDIndexComparer64<Row> imiEquator = new IDIndexComparer64<Row>(rsSource.Rows);
			lstRet.Sort(imiEquator);
		}
  }
}
