/*
 * Kinds of cell change and the internal handler that receives them from a cell collection.
 */
using WelmeLio.Core.DynamicTable.Interfaces;

namespace WelmeLio.Core.DynamicTable.Events
{
  public enum CellChangedType
  {
    Added,
    Changed,
    Deleted,
    Reset
  }

  internal delegate void CellChangedEventHandler(ICellCollection sender, CellChangedEventArgs e);
}
