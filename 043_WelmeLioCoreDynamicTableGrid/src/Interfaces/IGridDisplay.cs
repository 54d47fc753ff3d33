/*
 * Exposes grid display settings: row auto-height mode, column widths, line numbers, automatic
 * column sizing, and zooming by an offset.
 */
using System;
using WelmeLio.Core.DynamicTable.Grid.EditorGrid;
using WelmeLio.Core.DynamicTable.Interfaces;

namespace WelmeLio.Core.DynamicTable.Grid.Interfaces
{
    public interface IGridDisplay
    {
        EditorGridView.AutoHeight AutoHeightMode { get; set; }

        IColumnWidthContainer ColumnWidths { get; }

        Boolean ShowLineNumbers { get; set; }

        void AutoWidthColumns();

        void Zoom(float nOffset);
    }
}
