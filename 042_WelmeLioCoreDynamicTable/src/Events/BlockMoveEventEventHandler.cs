/*
 * Moving and Moved stages of a block move, with the row collection as sender.
 */
using WelmeLio.Core.DynamicTable.Interfaces;

namespace WelmeLio.Core.DynamicTable.Events
{
  public enum BlockMoveEventType
  {
    Moving,
    Moved
  }

  public delegate void BlockMoveEventEventHandler(IRowCollection sender, BlockMoveEventEventArgs e);
}
