/*
 * Removing and Removed kinds of row block change, and their handler taking the row collection.
 */
using WelmeLio.Core.DynamicTable.Interfaces;

namespace WelmeLio.Core.DynamicTable.Events
{
  public enum RowBlockChangeType
  {
    Removing,
    Removed
  }

  public delegate void RowBlockChangeEventHandler(IRowCollection sender, RowBlockChangeEventArgs e);
}
