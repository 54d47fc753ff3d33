/*
 * Handler signatures for grid edit and mouse events, each receiving the EditorGridView that raised
 * the event and its own argument type.
 */
using WelmeLio.Core.DynamicTable.GUI.EditorGrid;

namespace WelmeLio.Core.DynamicTable.GUI.Events
{
    public delegate void CellEditEventHandler(EditorGridView sender, CellEditEventArgs e);
    public delegate void CellMouseEventHandler(EditorGridView sender, CellMouseEventArgs e);
    public delegate void ColumnMouseEventHandler(EditorGridView sender, ColumnMouseEventArgs e);
    public delegate void RowMouseEventHandler(EditorGridView sender, RowMouseEventArgs e);
}
