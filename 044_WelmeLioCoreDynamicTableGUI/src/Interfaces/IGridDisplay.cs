/*
 * Display settings of a grid: automatic row height mode, column widths, line numbers, column
 * auto-fit and zoom by an offset.
 */
using WelmeLio.Core.DynamicTable.GUI.EditorGrid;
using WelmeLio.Core.DynamicTable.Interfaces;

namespace WelmeLio.Core.DynamicTable.GUI.Interfaces
{
    public interface IGridDisplay
    {
        EditorGridView.AutoHeight AutoHeightMode { get; set; }

        IColumnWidthContainer ColumnWidths { get; }

        bool ShowLineNumbers { get; set;  }

        void AutoWidthColumns();

        void Zoom(float nOffset);
    }
}
