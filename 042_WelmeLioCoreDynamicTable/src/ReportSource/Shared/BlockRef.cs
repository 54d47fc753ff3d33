/*
 * An immutable pair of a start index and a count describing a contiguous block; neither value is
 * checked on construction.
 */
namespace WelmeLio.Core.DynamicTable.ReportSource.Shared
{
  public class BlockRef
  {
    private readonly int _index;
    private readonly int _count;

    public BlockRef(int index, int count)
    {
      _index = index;
      _count = count;
    }

    public int Index
    {
      get { return _index; }
    }

    public int Count
    {
      get { return _count; }
    }
  }
}
