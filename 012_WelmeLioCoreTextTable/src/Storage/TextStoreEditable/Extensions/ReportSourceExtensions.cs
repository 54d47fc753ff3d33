/*
 * Extension helpers for report sources and cell sources. FindTable walks the chain of Source links
 * down to the underlying Table. The SetValue overloads write one string into one or many cells,
 * turning a column index into a Column before calling the indexer. The SetValue overloads always
 * return true, and DeleteValue writes null.
 */
namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Extensions
{
  using Interfaces;
  public static class ReportSourceExtensions
  {
    
    public static Table FindTable( this IReportSource rsTarget)
    {
      IReportSource rsTemp;
      Table tsRet;
			// The loop has no body. It follows Source until a Table is found or the chain ends,
			// and returns null when no source in the chain is a Table.
			for( rsTemp = rsTarget,
					 tsRet = rsTemp as Table;

					 tsRet  == null && rsTemp != null;

					 rsTemp = rsTemp.Source,
					 tsRet = rsTemp as Table)
      {
      }
      return tsRet;
    }

    /// <summary>
    /// Each cell the iterator yields gets the same value. Its column index must be valid for
    /// Columns.
    /// </summary>
    public static bool SetValue( this ICellSource rsTarget, ICellIterator cellIterator, string strValue)
    {
      Column colDest;
      foreach( ICell cellDest in cellIterator.Cells())
      {
        colDest = rsTarget.Columns[cellDest.Column];
        rsTarget[cellDest.Row, colDest] = strValue;
      }
      return true;
    }

    public static bool SetValue( this ICellSource rsTarget, int nRow, int nColumn, string strValue)
    {
      Column colDest = rsTarget.Columns[nColumn];
      rsTarget[nRow, colDest] = strValue;
      return true;
    }

    public static bool SetValue( this ICellSource rsTarget, int nRow, Column colTarget, string strValue)
    {
      rsTarget[nRow, colTarget] = strValue;
      return true;
    }

    public static bool SetValue( this ICellSource rsTarget, ICell cellDest, string strValue)
    {
      Column colDest = rsTarget.Columns[cellDest.Column];
      rsTarget[cellDest.Row, colDest] = strValue;
      return true;
    }

    public static void DeleteValue( this ICellSource rsTarget, int nRow, Column colTarget)
    {
      // The cell is cleared by writing null through the same indexer that SetValue uses.
      rsTarget[nRow, colTarget] = null;
    }
  }
}
