/*
 * Extension helpers for cell selections and their shape flags. The Shape tests check single flags
 * with a bitwise AND, so a combined value can pass more than one test. Two description methods
 * turn a selection's Bounds into text: one with numbered rows and columns, one with letter columns
 * and colon ranges. CreateSelectionView wraps the selection bounds in a view window over a report
 * source.
 */
namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Extensions
{
  using CellOperation;
  using WelmeLio.Core.TextTable.Helper;
  using Interfaces;
  using Views;

	public static class CellSelectionExtensions
	{ 
    public static bool HasBounds( this CellSelection cellSelection)
    {
      if( cellSelection == null)
        return false;
			// Only the Single and Block shapes have bounds. A null selection, or a Rows, Columns
			// or All shape, gives false.
			return ((cellSelection.Shape & (CellBlock.Shape.Single | CellBlock.Shape.Block)) != 0);
    }

		public static bool IsSingle( this CellBlock.Shape blockShape)
		{
			return ((blockShape & CellBlock.Shape.Single) != 0);
		}

		public static bool IsBlock( this CellBlock.Shape blockShape)
		{
			return ((blockShape & CellBlock.Shape.Block) != 0);
		}

		public static bool IsAll( this CellBlock.Shape blockShape)
		{
			return ((blockShape & CellBlock.Shape.All) != 0);
		}

		public static bool IsRows( this CellBlock.Shape blockShape)
		{
			return ((blockShape & CellBlock.Shape.Rows) != 0);
		}

		public static bool IsColumns( this CellBlock.Shape blockShape)
		{
			return ((blockShape & CellBlock.Shape.Columns) != 0);
		}

    public static bool IsEmpty( this CellBlock.Shape blockShape)
		{
			// Unlike the flag tests above, this is an exact comparison with None.
			return ( blockShape == CellBlock.Shape.None);
		}

    /// <summary>
    /// The order of the checks matters. A single cell is tested before All, and anything that is
    /// not single, all, empty, columns or rows falls through to the range form. For example,
    /// columns with LeftColumn 1 and RightColumn 3 give "Column: 2-4".
    /// </summary>
    public static string MakeDescription( this CellSelection cellSelection)
    {
      if( cellSelection == null)
        return string.Empty;
      if( cellSelection.IsSingle())
      {
        return string.Format("Cell: {0},{1}", cellSelection.Bounds.LeftColumn + 1, cellSelection.Bounds.TopRow + 1);
      }
      else if( cellSelection.IsAll())
      {
        return "All";
      }
      else if( cellSelection.IsEmpty())
      {
        return "None";
      }
      else if( cellSelection.IsColumns())
      {
        if( cellSelection.Bounds.Width == 1)
        {
          return string.Format("Column: {0}", cellSelection.Bounds.LeftColumn + 1);
        }
        return string.Format("Column: {0}-{1}", cellSelection.Bounds.LeftColumn + 1, cellSelection.Bounds.RightColumn + 1);
      }
      else if( cellSelection.IsRows())
      {
        if( cellSelection.Bounds.Height == 1)
        {
          return string.Format("Row: {0}", cellSelection.Bounds.TopRow + 1);
        }
        return string.Format("Row: {0}-{1}", cellSelection.Bounds.TopRow + 1, cellSelection.Bounds.BottomRow + 1);
      }
      return string.Format("Range: {0},{1}-{2},{3}", cellSelection.Bounds.LeftColumn + 1, cellSelection.Bounds.TopRow + 1, cellSelection.Bounds.RightColumn + 1, cellSelection.Bounds.BottomRow + 1);
    }

    /// <summary>
    /// Follows the same order of checks as MakeDescription. Columns are passed as index plus one to
    /// the letter helper, and rows are shown as index plus two, so TopRow 0 appears as 2. Both All
    /// and empty give "-".
    /// </summary>
    public static string MakeDescriptionExcel( this CellSelection cellSelection)
    {
      if( cellSelection == null)
        return string.Empty;
      if( cellSelection.IsSingle())
      {
       return string.Format("{0}{1}", TextAddressHelper.ColumnIndexToColumnLetter( cellSelection.Bounds.LeftColumn + 1), cellSelection.Bounds.TopRow + 2);
      }
      else if( cellSelection.IsAll())
      {
        return "-";
      }
      else if( cellSelection.IsEmpty())
      {
        return "-";
      }
      else if( cellSelection.IsColumns())
      {
        if( cellSelection.Bounds.Width == 1)
        {
          return string.Format("{0}", TextAddressHelper.ColumnIndexToColumnLetter( cellSelection.Bounds.LeftColumn + 1));
        }
        return string.Format("{0}:{1}", TextAddressHelper.ColumnIndexToColumnLetter( cellSelection.Bounds.LeftColumn + 1), TextAddressHelper.ColumnIndexToColumnLetter( cellSelection.Bounds.RightColumn + 1));
      }
      else if( cellSelection.IsRows())
      {
        if( cellSelection.Bounds.Height == 1)
        {
          return string.Format("{0}", cellSelection.Bounds.TopRow + 2);
        }
        // Rows with TopRow 0 and BottomRow 4 give "2:6".
        return string.Format("{0}:{1}", cellSelection.Bounds.TopRow + 2, cellSelection.Bounds.BottomRow + 2);
      }
      return string.Format("{0}{1}:{2}{3}", TextAddressHelper.ColumnIndexToColumnLetter( cellSelection.Bounds.LeftColumn + 1), cellSelection.Bounds.TopRow + 2, TextAddressHelper.ColumnIndexToColumnLetter( cellSelection.Bounds.RightColumn + 1), cellSelection.Bounds.BottomRow + 2);
    }
    
    /// <summary>
    /// Returns null when the report source has no Source of its own. viewSource itself must not be
    /// null because its Source is read first.
    /// </summary>
    public static ViewWindow CreateSelectionView( this CellSelection cellSelection, IReportSource viewSource)
    {
			ViewWindow viewWindow = null;
			if( viewSource.Source != null)
			{
				viewWindow = new ViewWindow( viewSource, cellSelection.Bounds);
      }
      return viewWindow;  
    }
  }
}
