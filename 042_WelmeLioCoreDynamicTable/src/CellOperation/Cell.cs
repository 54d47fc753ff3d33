using System;
using System.Text;
using WelmeLio.Core.DynamicTable.Interfaces;

namespace WelmeLio.Core.DynamicTable.CellOperation
{
  /// <summary>
  /// Refers to a single cell.
  /// </summary>
  public struct Cell : ICell
  {
    /// <summary>
    /// -1 marks a whole row or column, and All uses it for both. Empty uses int.MinValue, so it
    /// differs from every marker and from real cells.
    /// </summary>
    public static readonly Cell All = new Cell(-1, -1);
    public static readonly Cell Empty = new Cell(int.MinValue, int.MinValue);

    /// <summary>
    /// Copy constructor.
    /// </summary>
    public Cell(ICell cellSource)
    {
      _intColumn = cellSource.Column;
      _intRow = cellSource.Row;
    }

    /// <summary>
    /// Contructs the cell using cartesian coordinates.
    /// </summary>
    /// <param name="nColumn">Zero relative column referance.</param>
    /// <param name="nRow">Zero relative row referance.</param>
    public Cell(int nColumn, int nRow)
    {
      _intColumn = nColumn;
      _intRow = nRow;
    }

    /// <summary>
    /// Gets and sets the Y coordinate. i.e.the row, zero relative.
    /// </summary>
    public int Row
    {
      get { return _intRow; }
      set { _intRow = value; }
    }

    /// <summary>
    /// Gets and sets the X coordinate. i.e.the column, zero relative.
    /// </summary>
    public int Column
    {
      get { return _intColumn; }
      set { _intColumn = value; }
    }

    /// <summary>
    /// Determines whether this refers to a single cell.
    /// If false then this referes to an entire row, column or the whole block.
    /// </summary>
    public bool IsCell
    {
      // A coordinate below -1 that is not Empty matches none of IsCell, IsFullRow, IsFullColumn or
      // IsAll.
      get { return _intColumn > -1 && _intRow > -1; }
    }

    /// <summary>
    /// Determines whether this refers to a full row
    /// </summary>
    public bool IsFullRow
    {
      get { return _intColumn == -1 && _intRow > -1; }
    }

     /// <summary>
    /// Determines whether this refers to a full column
    /// </summary>
    public bool IsFullColumn
    {
      get { return _intColumn > -1 && _intRow == -1; }
    }

    /// <summary>
    /// Determines whether this refers to all rows and columns
    /// </summary>
    public bool IsAll
    {
      get { return _intColumn == -1 && _intRow == -1; }
    }

    /// <summary>
    /// Determines whether this is emptry unset.
    /// </summary>
    public bool IsEmpty
    {
      get { return _intColumn == int.MinValue  && _intRow == int.MinValue; }
    }

    ///<summary>
    /// Ensures the coordinates lie within the specified range.
    ///</summary>
    public void Validate(int intWidth, int intHeight)
    {
      // Empty is left as it is, so clamping never turns it into a real cell.
      if(IsEmpty)
        return;

      // Example: width 5 turns column 7 into 4 and column -1 into 0. A width of 0 leaves column
      // -1.
      _intColumn = Math.Max(0, _intColumn);
      _intColumn = Math.Min(intWidth - 1, _intColumn);
      _intRow = Math.Max(0, _intRow);
      _intRow = Math.Min(intHeight - 1, _intRow);
    }

    ///<summary>
    /// Ensures the coordinates lie within the specified range.
    ///</summary>
    public void ValidateFull(int intWidth, int intHeight)
    {
      if(IsEmpty)
        return;
      // Like Validate, but the floor is -1, so full row, full column and All markers survive.
      _intColumn = Math.Max(-1, _intColumn);
      _intColumn = Math.Min(intWidth - 1, _intColumn);
      _intRow = Math.Max(-1, _intRow);
      _intRow = Math.Min(intHeight - 1, _intRow);
    }

    ///<summary>
    /// Converts the cell to a full cell if the source is full
    /// and we are not.
    ///</summary>
    ///<param name="cellSource">The source cell to match.</param>
    public void MacthDisposition(Cell cellSource)
    {
      // Example: if the source is a full column [3,-1], this cell [5,8] becomes [5,-1].
      if(cellSource.IsFullColumn)
        _intRow = -1;
      if(cellSource.IsFullRow)
        _intColumn = -1;
    }

    ///<summary>
    /// Resets the cell to empty
    ///</summary>
    public void Reset()
    {
      _intColumn = int.MinValue;
      _intRow = int.MinValue;
    }

    public string MakeColumnName(string strAllName)
    {
      if(IsAll || IsFullRow)
        return strAllName;
      if(IsEmpty)
        return "-";
      // Display names are one based, so column 0 shows as "1".
      return String.Format("{0}", _intColumn + 1);
    }

    public string MakeRowName(string strAllName)
    {
      if(IsAll ||IsFullColumn)
        return strAllName;
      if(IsEmpty)
        return "-";
      return String.Format("{0}", _intRow + 1);
    }

    public override string ToString()
    {
      StringBuilder sbRet = new StringBuilder();
      sbRet.Append("[");
      sbRet.Append(_intColumn);
      sbRet.Append(",");
      sbRet.Append(_intRow);
      sbRet.Append("]");
      return sbRet.ToString();
    }

    ///<summary>
    /// Creates a cell at the same cartesian coordinates as another cell.
    ///</summary>
    public static Cell FromICell(ICell cellSource)
    {
      return new Cell(cellSource.Column, cellSource.Row);
    }

    public bool Equals(ICell other)
    {
      // Compares coordinates only, so this equals any ICell implementation at the same position.
      return other.Column == _intColumn && other.Row == _intRow;
    }
    public override bool Equals(object obj)
    {
      if(obj == null)
        return false;
      if(!(obj is ICell))
        return false;
      return Equals((ICell) obj);
    }

    public override int GetHashCode()
    {
      unchecked
      {
        // unchecked lets the multiply wrap around instead of throwing.
        return (_intColumn * 397) ^ _intRow;
      }
    }

    public static bool operator ==(Cell cellLeft, Cell cellRight)
    {
      return cellLeft.Equals(cellRight);
    }

    public static bool operator !=(Cell cellLeft, Cell cellRight)
    {
      return !cellLeft.Equals(cellRight);
    }


    public int CompareTo(ICell obj)
    {
      // Row-major order: the row decides first and the column breaks ties.
      int intRet = _intRow - obj.Row;
      if(intRet == 0)
        intRet = _intColumn - obj.Column;
      return intRet;
    }

    int IComparable.CompareTo(object obj)
    {
      // Throws for an object that is not an ICell.
      return CompareTo((ICell)obj);
    }

    private int _intRow;
    private int _intColumn;
  }
}
