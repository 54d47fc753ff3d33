/*
 * Keeps column positions as a sorted list of distinct positive integers, searched and inserted by
 * binary search, and raises PositionsChanged after each change that alters the list. Adds of
 * values at or below 0, at int.MaxValue, or already present are ignored silently, as are removals
 * of absent values and out-of-range indices. GetInRange and NearestIndex give bounds-tolerant
 * lookups for callers such as the fixed-width parser.
 */
using System.Collections;
using System.Collections.Generic;

namespace WelmeLio.Core.Text.TabularParser.Parser
{
  public class FixedWidthColumnCollection : IEnumerable<int>
  {
    readonly List<int> _lstColumnPositions = new List<int>();
    readonly int _intMaxLineWidth = int.MaxValue;

    //-----------------------------------------------------------------------------

    public event System.EventHandler PositionsChanged;

    //-----------------------------------------------------------------------------

    public FixedWidthColumnCollection()
    {
    }

    //-----------------------------------------------------------------------------

    public FixedWidthColumnCollection(IEnumerable<int> enumColumnPositions)
    {
      Add(enumColumnPositions);
    }

    //-----------------------------------------------------------------------------

    public int Count
    {
      get
      {
        return _lstColumnPositions.Count;
      }
    }

    //-----------------------------------------------------------------------------

    public int this[int intIndex]
    {
      get
      {
        return _lstColumnPositions[intIndex];
      }
    }

    //-----------------------------------------------------------------------------

    IEnumerator IEnumerable.GetEnumerator()
    {
      return _lstColumnPositions.GetEnumerator();
    }

    //-----------------------------------------------------------------------------

    public IEnumerator<int> GetEnumerator()
    {
      return _lstColumnPositions.GetEnumerator();
    }

    //-----------------------------------------------------------------------------

    public void Add(IEnumerable<int> enumColumnPositions)
    {
      foreach (int intColumnPos in enumColumnPositions)
      {
        Add(intColumnPos);
      }
    }

    //-----------------------------------------------------------------------------

    public void Add(int intPosition)
    {
      // _intMaxLineWidth is always int.MaxValue, so the upper check only rejects int.MaxValue
      // itself.
      if ((intPosition <= 0) || (intPosition >= _intMaxLineWidth))
      {
        return;
      }

      int intIndex = _lstColumnPositions.BinarySearch(intPosition);
      if (intIndex >= 0)
      {
        // Already present.
        return;
      }

      // BinarySearch returns the bitwise complement of the insertion point when the value is
      // missing, and inserting there keeps the list sorted. For example, adding 15 to [10, 20]
      // gives -2, which complements to 1.
      intIndex = ~intIndex;
      _lstColumnPositions.Insert(intIndex, intPosition);

      OnPositionsChanged();
    }

    //-----------------------------------------------------------------------------

    public void Remove(int intPosition)
    {
      int intIndex = _lstColumnPositions.BinarySearch(intPosition);
      if (intIndex < 0)
      {
        // Doesn't exists.
        return;
      }

      _lstColumnPositions.RemoveAt(intIndex);

      OnPositionsChanged();
    }

    //-----------------------------------------------------------------------------

    public void RemoveAt(int intIndex)
    {
      if (IndexInRange(intIndex) == false)
      {
        return;
      }

      _lstColumnPositions.RemoveAt(intIndex);
      OnPositionsChanged();
    }

    //-----------------------------------------------------------------------------

    public void Clear()
    {
      if (_lstColumnPositions.Count > 0)
      {
        _lstColumnPositions.Clear();
        OnPositionsChanged();
      }
    }

    //-----------------------------------------------------------------------------

    public int GetInRange(int intIndex, int intDefault)
    {
      // Returns intDefault for any index outside the list, so callers can walk past the last
      // position without a bounds check; the fixed-width parser passes int.MaxValue here.
      if (intIndex >= _lstColumnPositions.Count)
      {
        return intDefault;
      }
      else if (intIndex < 0)
      {
        return intDefault;
      }

      return _lstColumnPositions[intIndex];
    }

    //-----------------------------------------------------------------------------

    public bool Contains(int intPosition)
    {
      return (IndexOf(intPosition) != -1);
    }

    //-----------------------------------------------------------------------------

    public int IndexOf(int intPosition)
    {
      int intIndex = _lstColumnPositions.BinarySearch(intPosition);
      if (intIndex >= 0)
      {
        return intIndex;
      }

      return -1;
    }

    //-----------------------------------------------------------------------------

    public int NearestIndex(int intPosition, ref bool bExact)
    {
      // With fewer than two positions this returns 0 and leaves bExact unchanged, even for an
      // empty list where 0 is not a valid index.
      if (_lstColumnPositions.Count < 2)
      {
        return 0;
      }

      int intIndex = _lstColumnPositions.BinarySearch(intPosition);
      if (intIndex >= 0)
      {
        bExact = true;
        return intIndex;
      }

      bExact = false;
      intIndex = ~intIndex;

      // The neighbours on either side of the insertion point are clamped to the list ends, and
      // ties go to the higher one. With [10, 20]: 14 gives 4 < 6, so index 0; 15 gives 5 < 5
      // false, so index 1; 25 clamps both neighbours to index 1.
      int intLower = System.Math.Max(intIndex - 1, 0);
      int intHigher = System.Math.Min(intIndex, _lstColumnPositions.Count - 1);

      if ((intPosition - (_lstColumnPositions[intLower]) < _lstColumnPositions[intHigher] - intPosition))
      {
        return intLower;
      }

      return intHigher;
    }

    //-----------------------------------------------------------------------------

    public bool IndexInRange(int intIndex)
    {
      if ((intIndex < 0) || (intIndex >= _lstColumnPositions.Count))
      {
        return false;
      }

      return true;
    }

    //-----------------------------------------------------------------------------

    protected virtual void OnPositionsChanged()
    {
      // Virtual, so subclasses can override it; handlers receive this collection and
      // EventArgs.Empty.
      if (PositionsChanged != null)
      {
        PositionsChanged(this, System.EventArgs.Empty);
      }
    }
  }
}
