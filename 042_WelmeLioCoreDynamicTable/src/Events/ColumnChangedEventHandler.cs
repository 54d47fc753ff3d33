/*
 * Kinds of column change and the handler that receives them with the column collection as sender.
 */
using WelmeLio.Core.DynamicTable.Interfaces;

namespace WelmeLio.Core.DynamicTable.Events
{
  public enum ColumnChangeType
  {
    Added,
    Removing,
    Removed,
    Changed,
    Reset
  }
  public delegate void ColumnChangeEventHandler(IColumnCollection sender, ColumnChangeEventArgs e);
}
