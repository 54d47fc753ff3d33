/*
 * Declares the handler signature for cell mouse events raised by an EditorGridView.
 */
using WelmeLio.Core.DynamicTable.CellOperation;
using WelmeLio.Core.DynamicTable.Grid.EditorGrid;
using WelmeLio.Core.DynamicTable.ReportSource;

namespace WelmeLio.Core.DynamicTable.Grid.Events
{
    public delegate void CellMouseEventHandler(EditorGridView sender, CellMouseEventArgs e);
}
