/*
 * Extension helpers over ICell: one copies a cell into a new Cell with any negative row or column
 * raised to zero, the other formats its position as a one-based "(column,row)" string.
 */
using System;
using System.Text;

using WelmeLio.Core.DynamicTable.CellOperation;
using WelmeLio.Core.DynamicTable.Interfaces;

namespace WelmeLio.Core.DynamicTable.Extensions
{
  public static class CellExtensions
  {
    public static Cell MakePosition(this ICell cellSource)
    {
      Cell cellReturn = new Cell(cellSource);
      cellReturn.Row = Math.Max(cellReturn.Row, 0);
      cellReturn.Column = Math.Max(cellReturn.Column, 0);
      return cellReturn;
    }

    public static string MaleDisplayString(this ICell cellSource)
    {
      StringBuilder sbBuilder = new StringBuilder();
      sbBuilder.Append("(");
      // Adds one to each zero-based value for display: column 0, row 2 gives "(1,3)".
      sbBuilder.Append(cellSource.Column + 1);
      sbBuilder.Append(",");
      sbBuilder.Append(cellSource.Row + 1);
      sbBuilder.Append(")");
      return sbBuilder.ToString();
    }
  }
}
