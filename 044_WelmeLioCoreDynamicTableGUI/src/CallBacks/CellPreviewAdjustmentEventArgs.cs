/*
 * Callback signature taking the grid view and a cell preview adjustment, returning a bool.
 */
using WelmeLio.Core.DynamicTable.GUI.EditorGrid;

namespace WelmeLio.Core.DynamicTable.GUI.CallBacks
{
    public delegate bool CellPreviewAdjustmentDelegate(EditorGridView sender, CellPreviewAdjustment cellPreviewAdjustment);
}
