using System;

namespace WelmeLio.Core.DynamicTable.Interfaces
{
  /// <summary>
  /// Provides access to a cell.
  /// </summary>
  public interface ICell : IComparable
  {
    /// <summary>
    /// Gets the X coordinate. i.e.the column, zero relative.
    /// </summary>
    int Column { get;}

    /// <summary>
    /// Gets the Y coordinate. i.e.the row, zero relative.
    /// </summary>
    int Row { get;}

    /// <summary>
    /// Determines whether this refers to a single cell.
    /// If false then this refers to an entire row, column or the whole block.
    /// </summary>
    bool IsCell { get;}

    /// <summary>
    /// Determines whether this refers to a full row
    /// </summary>
    bool IsFullRow { get;}

     /// <summary>
    /// Determines whether this refers to a full column
    /// </summary>
    bool IsFullColumn { get;}

    /// <summary>
    /// Determines whether this refers to all rows and columns
    /// </summary>
    bool IsAll { get;}

    /// <summary>
    /// Determines whether this is emptry unset.
    /// </summary>
    bool IsEmpty { get;}
  }
}
