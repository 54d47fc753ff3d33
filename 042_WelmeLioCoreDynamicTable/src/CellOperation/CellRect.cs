using System;
using System.Collections.Generic;
using System.Text;
using WelmeLio.Core.DynamicTable.Interfaces;
using WelmeLio.Core.DynamicTable.ReportSource;

namespace WelmeLio.Core.DynamicTable.CellOperation
{
  /// <summary>
  /// Immutable rectangle with inclusive row and column bounds. Empty is rows 0..-1 and columns
  /// 0..-1, so its width and height are zero.
  /// </summary>
  public struct CellRect
  {
    public static readonly CellRect Empty = new CellRect(0, -1, 0, -1);

    public CellRect(CellRect cellRect)
    {
      _intTopRow = cellRect._intTopRow;
      _intBottomRow = cellRect._intBottomRow;
      _intLeftColumn = cellRect._intLeftColumn;
      _intRightColumn = cellRect._intRightColumn;
    }

    public CellRect(int intTopRow, int intBottomRow, int intLeftColumn, int intRightColumn)
    {
      // Reversed bounds give the empty rect instead of being swapped, so the Min and Max calls
      // below never change the order.
      if (intBottomRow < intTopRow || intRightColumn < intLeftColumn)
      {
        _intTopRow = 0;
        _intBottomRow = -1;
        _intLeftColumn = 0;
        _intRightColumn = -1;
      }
      else
      {
        _intTopRow =  Math.Min(intTopRow, intBottomRow);
        _intBottomRow = Math.Max(intTopRow, intBottomRow);
        _intLeftColumn =  Math.Min(intLeftColumn, intRightColumn);
        _intRightColumn =  Math.Max(intLeftColumn, intRightColumn);
      }
    }

    ///<summary>
    /// Creates an rectangle for the source cell
    /// The ordering of the cells passed is not important rectangle
    /// will be correctly formed.
    ///</summary>
    public CellRect(ICell cellTopLeft, ICell cellBottomRight)
    {
      // Unlike the int constructor, these corners are sorted, so any two opposite corners give the
      // same rect.
      _intTopRow = Math.Min(cellTopLeft.Row, cellBottomRight.Row);
      _intBottomRow = Math.Max(cellTopLeft.Row, cellBottomRight.Row);
      _intLeftColumn = Math.Min(cellTopLeft.Column, cellBottomRight.Column);
      _intRightColumn = Math.Max(cellTopLeft.Column, cellBottomRight.Column);
    }

    public CellRect(ICell cellOffset, CellBlock dcSource)
    {
      _intTopRow = cellOffset.Row;
      // Example: offset row 3 with a block of 4 rows gives rows 3..6. A block with no rows leaves
      // bottom one above top.
      _intBottomRow = cellOffset.Row + dcSource.Rows.Count -1;
      _intLeftColumn = cellOffset.Column;
      _intRightColumn = cellOffset.Column + dcSource.Columns.Count -1;
    }

    /// <summary>
    /// Creates a rectangle that covers the whole source
    /// </summary>
    /// <param name="rsBounds">Source to have cover</param>
    public CellRect(ICellSource rsBounds)
    {
      // A source with no rows gives bottom -1, which makes the rect empty.
      _intTopRow = 0;
      _intBottomRow = rsBounds.Rows.Count - 1;
      _intLeftColumn = 0;
      _intRightColumn = rsBounds.Columns.Count - 1;
    }

    ///<summary>
    /// The top row.
    ///</summary>
    public int TopRow
    {
      get { return _intTopRow; }
    }

    ///<summary>
    /// The bottom row.
    ///</summary>
    public int BottomRow
    {
      get { return _intBottomRow; }
    }
    ///<summary>
    /// The left column.
    ///</summary>
    public int LeftColumn
    {
      get { return _intLeftColumn;}
    }
    ///<summary>
    /// The right column.
    ///</summary>
    public int RightColumn
    {
      get { return _intRightColumn; }
    }

    /// <summary>
    /// Number of cells. Empty rects give 0 because Width and Height are clamped at zero.
    /// </summary>
    public int Size
    {
      get { return Width * Height; }
    }

    ///<summary>
    /// The width in columns.
    ///</summary>
    public int Width
    {
      get { return Math.Max(_intRightColumn - _intLeftColumn + 1, 0); }
    }

    ///<summary>
    /// The height in rows.
    ///</summary>
    public int Height
    {
      get { return Math.Max(_intBottomRow - _intTopRow + 1, 0); }
    }

    ///<summary>
    /// Indicates whether the rect contains a single cell.
    ///</summary>
    public bool IsSingleCell()
    {
      return Width == 1 && Height == 1;
    }

    ///<summary>
    /// Indicates whether the rect contains no cells.
    ///</summary>
    public bool IsEmpty()
    {
      return Width == 0 || Height == 0;
    }

    ///<summary>
    /// Determines whether a cell lies within a range.
    ///</summary>
    public bool Contains(ICell cellCheck)
    {
      // Inclusive on all four edges. Cell.Empty and the -1 markers used by Cell.All never fall
      // inside a rect that starts at 0 or above.
      return cellCheck.Column >= _intLeftColumn && cellCheck.Column <= _intRightColumn &&
             cellCheck.Row >= _intTopRow && cellCheck.Row <= _intBottomRow;
    }

    ///<summary>
    /// Determines whether a column lies within the rectangle.
    ///</summary>
    public bool ContainsColumn(int intColumn)
    {
      return intColumn >= _intLeftColumn && intColumn <= _intRightColumn;
    }

    /// <summary>
    /// Returns an cell with a rows and a columns forced to be within this rectangle.
    /// </summary>
    public Cell WithIn(ICell cellSource)
    {
      // Lower bounds are applied first, then upper ones, so on an empty rect a coordinate ends at
      // the bottom or right value, -1 for Empty.
      Cell cellRet = Cell.FromICell(cellSource);
      cellRet.Row = Math.Max(cellRet.Row, _intTopRow);
      cellRet.Row = Math.Min(cellRet.Row, _intBottomRow);
      cellRet.Column = Math.Max(cellRet.Column, _intLeftColumn);
      cellRet.Column = Math.Min(cellRet.Column, _intRightColumn);
      return cellRet;
    }

    ///<summary>
    /// Enumerates each cell in the range.
    ///</summary>
    public IEnumerator<ICell> Cells()
    {
      // One Cell is reused and changed. Because Cell is a struct, each yielded value is a copy
      // that callers may keep.
      Cell cellRet = new Cell();
      for (int nRow = _intTopRow; nRow <= _intBottomRow; nRow++)
      {
        for (int nColumn = _intLeftColumn; nColumn <= _intRightColumn; nColumn++)
        {
          cellRet.Row = nRow;
          cellRet.Column = nColumn;
          yield return cellRet;
        }
      }
    }

    /// <summary>
    /// Returns the columns in a report source that are within the report.
    /// </summary>
    /// <param name="cellSource">The source to retrieve the columns from.</param>
    /// <param name="bIncludeReadOnly">If false then read only columns are omtted.</param>
    public IEnumerator<Column> Columns(ICellSource cellSource, bool bIncludeReadOnly)
    {
      for (int nColumn = _intLeftColumn; nColumn <= _intRightColumn; nColumn++)
      {
        Column colCurrent = cellSource.Columns[nColumn];
        // A column whose ReadOnly is null counts as editable and is always returned.
        if(!colCurrent.ReadOnly.GetValueOrDefault(false) | bIncludeReadOnly)
          yield return colCurrent;
      }
    }

    ///<summary>
    /// Update the top row of the Range
    ///</summary>
    public CellRect UpdateTop(int intNewTop)
    {
      // Goes through the checking constructor, so a new top below the bottom yields Empty.
      return new CellRect(intNewTop, _intBottomRow, _intLeftColumn, _intRightColumn);
    }

    ///<summary>
    /// Update the bottom row of the Range
    ///</summary>
    public CellRect UpdateBottom(int intNewBottom)
    {
      return new CellRect(_intTopRow, intNewBottom, _intLeftColumn, _intRightColumn);
    }

    ///<summary>
    /// Update the left column of the Range
    ///</summary>
    public CellRect UpdateLeft(int intNewLeft)
    {
      return new CellRect(_intTopRow, _intBottomRow, intNewLeft, _intRightColumn);
    }

    ///<summary>
    /// Update the right column of the Range
    ///</summary>
    public CellRect UpdateRight(int intNewRight)
    {
      return new CellRect(_intTopRow, _intBottomRow, _intLeftColumn, intNewRight);
    }

    /// <summary>
    /// Move the upper and lower bounds of the CellRect by a number of rows
    /// </summary>
    /// <param name="intOffset">The number of rows to move the rect from its current position.</param>
    /// <returns>A new rect.</returns>
    public CellRect MoveVirtical(int intOffset)
    {
      // Example: rows 2..5 moved by -3 give rows -1..2. Nothing is clipped to a source here.
      return new CellRect(_intTopRow + intOffset, _intBottomRow + intOffset, _intLeftColumn, _intRightColumn);
    }

    /// <summary>
    /// Move the left and right bounds of the CellRect by a number of columns
    /// </summary>
    /// <param name="intOffset">The number of columns to move the rect from its current position.</param>
    /// <returns>A new rect.</returns>
    public CellRect MoveHorizontal(int intOffset)
    {
      return new CellRect(_intTopRow, _intBottomRow, _intLeftColumn + intOffset, _intRightColumn + intOffset);
    }

    ///<summary>
    /// Adjust the bounds of the CellRect to the bounds of the report source
    ///</summary>
    /// <param name="rsBounds">The report source to use as the limit.</param>
    public CellRect ClipTo(ICellSource rsBounds)
    {
      // Each bound is clamped into 0..count-1 of the source. Example: rows 2..10 on a source of 5
      // rows give 2..4. A source with no rows or columns yields Empty.
      int intBottom = Math.Min(rsBounds.Rows.Count - 1, _intTopRow);
      intBottom = Math.Max(0, intBottom);
      int intTop = Math.Max(0, _intBottomRow);
      intTop = Math.Min(rsBounds.Rows.Count - 1, intTop);

      int intLeft = Math.Min(rsBounds.Columns.Count-1, _intLeftColumn);
      intLeft = Math.Max(0, intLeft);
      int intRight = Math.Max(0, _intRightColumn);
      intRight = Math.Min(rsBounds.Columns.Count - 1, intRight);

      return new CellRect(intBottom, intTop, intLeft, intRight);
    }

    ///<summary>
    /// Adjust the width of the CellRect to the columns of the report source.
    ///</summary>
    ///<param name="rsBounds">The report source to use as the limit.</param>
    public CellRect ClipWidthTo(ICellSource rsBounds)
    {
      // Clamps the columns as ClipTo does and keeps the rows unchanged.
      int intLeft = Math.Min(rsBounds.Columns.Count - 1, _intLeftColumn);
      intLeft = Math.Max(0, intLeft);
      int intRight = Math.Max(0, _intRightColumn);
      intRight = Math.Min(rsBounds.Columns.Count - 1, intRight);

      return new CellRect(_intTopRow, _intBottomRow, intLeft, intRight);
    }

    public static bool operator ==(CellRect crLeft, CellRect crRight)
    {
      return crLeft.Equals(crRight);
    }

    public static bool operator !=(CellRect crLeft, CellRect crRight)
    {
      return !crLeft.Equals(crRight);
    }


    /// <summary>
    /// Prints the column before the row, as [(left,top):(right,bottom)].
    /// </summary>
    public override string ToString()
    {
      StringBuilder sbRet = new StringBuilder();
      sbRet.Append("[(");
      sbRet.Append(_intLeftColumn);
      sbRet.Append(",");
      sbRet.Append(_intTopRow);
      sbRet.Append("):(");
      sbRet.Append(_intRightColumn);
      sbRet.Append(",");
      sbRet.Append(_intBottomRow);
      sbRet.Append(")]");
      return sbRet.ToString();
    }

    public bool Equals(CellRect other)
    {
      return _intTopRow == other._intTopRow && _intBottomRow == other._intBottomRow &&
             _intLeftColumn == other._intLeftColumn && _intRightColumn == other._intRightColumn;
    }

    public override bool Equals(object obj)
    {
      if (obj == null)
        return false;
      // Only a boxed CellRect can compare equal; other types give false.
      if (obj.GetType() != typeof(CellRect))
        return false;
      return Equals((CellRect)obj);
    }

    public override int GetHashCode()
    {
      // Equal rects always give equal hashes because the same four bounds are combined.
      return _intTopRow ^ _intBottomRow ^ _intLeftColumn ^ _intRightColumn;
    }

  

    private readonly int _intTopRow;
    private readonly int _intBottomRow;
    private readonly int _intLeftColumn;
    private readonly int _intRightColumn;
  }
}
