/*
 * Declares the callback signature for cell edit events, passing the raising EditorGridView and
 * CellEditEventArgs.
 */
using WelmeLio.Core.DynamicTable.CellOperation;
using WelmeLio.Core.DynamicTable.Grid.EditorGrid;
using WelmeLio.Core.DynamicTable.ReportSource;
using WelmeLio.Core.DynamicTable.Grid.Editors;

namespace WelmeLio.Core.DynamicTable.Grid.Events
{
    public delegate void CellEditEventHandler(EditorGridView sender, CellEditEventArgs e);
}
