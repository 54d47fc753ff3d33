/*
 * Row change kinds, paired before and after for adding, removing and clearing, plus the handler
 * taking the row collection.
 */
using WelmeLio.Core.DynamicTable.Interfaces;

namespace WelmeLio.Core.DynamicTable.Events
{
  public enum RowChangeType
  {
    Adding,
    Added,
    Removing,
    Removed,
    Clearing,
    Cleared,
    Reset,
    ReSort,
    Updated
  }


  public delegate void RowChangeEventHandler(IRowCollection sender, RowChangeEventArgs e);
}
