/*
 * Handler signature for position changes, with the RowNavigator as sender.
 */
using WelmeLio.Core.DynamicTable.Scripting;

namespace WelmeLio.Core.DynamicTable.Events
{
  public delegate void PositionChangeEventHandler(RowNavigator sender, PositionChangeEventArgs e);
}
