/*
 * Keeps an insertion-ordered, append-only record of pairs of a 64-bit cell ID and an object value,
 * exposed through enumeration and Count; only code in the same assembly can create one.
 */
using System.Collections;
using System.Collections.Generic;

namespace WelmeLio.Core.DynamicTable.ReportSource.Capture
{
  /// <summary>
  /// Ordered list of cell IDs with their prior values, replayed newest first; duplicates of one ID
  /// are kept.
  /// </summary>
  internal class CellCapture : IEnumerable<CellCapture.Cell>
  {
    private readonly List<Cell> _listCells = new List<Cell>();

    public int Count
    {
      get { return _listCells.Count; }
    }

    internal CellCapture()
    {
    }

    #region IEnumerable<Cell> Members

    public IEnumerator<Cell> GetEnumerator()
    {
      return _listCells.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return _listCells.GetEnumerator();
    }

    #endregion

    public void Clear()
    {
      _listCells.Clear();
    }

    /// <summary>
    /// Each call grows Count by one, and EditCapture.ChangeCount adds this Count to its own tally.
    /// </summary>
    public void CaptureAdd(ulong ulRef, object objValue)
    {
      _listCells.Add(new Cell(ulRef, objValue));
    }

    /// <summary>
    /// Value may be null: EditCapture records null for a cell that was added and so had no earlier
    /// value.
    /// </summary>
    public struct Cell
    {
      public ulong ID;
      public object Value;

      public Cell(ulong id, object value)
      {
        ID = id;
        Value = value;
      }
    }
  }
}
