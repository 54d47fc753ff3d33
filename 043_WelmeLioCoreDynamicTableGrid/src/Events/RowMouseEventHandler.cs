/*
 * Declares the handler signature for row mouse events from an EditorGridView.
 */
using WelmeLio.Core.DynamicTable.Grid.EditorGrid;
using WelmeLio.Core.DynamicTable.ReportSource;

namespace WelmeLio.Core.DynamicTable.Grid.Events
{
    public delegate void RowMouseEventHandler(EditorGridView sender, RowMouseEventArgs e);
}
