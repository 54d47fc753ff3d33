/*
 * Kinds of column view change and the handler raised with the view collection as sender.
 */
using WelmeLio.Core.DynamicTable.Interfaces;

namespace WelmeLio.Core.DynamicTable.Events
{
  public enum ColumnViewChangeType
  {
    Added,
    Removing,
    Changed,
    Reset
  }

  public delegate void ColumnViewChangedEventHandler(IColumnViewCollection sender, ColumnViewChangedEventArgs e);

}
