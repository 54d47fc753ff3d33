using System.Collections.Generic;
using WelmeLio.Core.DynamicTable.CellOperation;
using WelmeLio.Core.DynamicTable.ReportSource;

namespace WelmeLio.Core.DynamicTable.Interfaces
{
  /// <summary>
  /// Cursor over a cell rectangle; the Move calls and Cells share one position.
  /// </summary>
  public interface ICellIterator
  {
    ICellSource Source { get;}
    CellRect Bounds { get;}
    /// <summary>
    /// Setting a value outside Bounds may clamp it instead of throwing.
    /// </summary>
    ICell Position { get;set;}
    Column Column { get;}
    object Value { get;set;}
    string FormatedValue { get;set;}
    /// <summary>
    /// When true, moving past either end goes on from the other end.
    /// </summary>
    bool Wrap { get;set;}
    /// <summary>
    /// Enumerates the cells in the order that this iterator may access them.
    /// </summary>
    IEnumerable<ICell> Cells();
    IEnumerable<TValue> CellValues<TValue>();
    bool IsValid();
    void MoveFirst();
    void MoveNext();
    void MovePrevious();
    void MoveLast();
  }
}
