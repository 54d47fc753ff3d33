using System;
using System.Drawing;

using WelmeLio.Core.DynamicTable.Grid.Interfaces;
using WelmeLio.Core.DynamicTable.Interfaces;
using WelmeLio.Core.DynamicTable.ReportSource;

namespace WelmeLio.Core.DynamicTable.Grid.EditorGrid
{
    /// <summary>
    /// The grid as the selection container and display the table commands work on.
    /// </summary>
    public partial class EditorGridView : ICellSelectionContainer, IGridDisplay
    {
        IReportSource ICellSelectionContainer.DataSource => DataSource;

        ICell ICellSelectionContainer.CurrentCell => CurrentCell;

        ICellSelection ICellSelectionContainer.Selection => Selection;

        IColumnWidthContainer IGridDisplay.ColumnWidths => ColumnWidths;

        public int LastColumnIndexHit => LastHitCell.Column;

        public void SelectRow(int intRowIndex)
        {
            SelectRows(intRowIndex, 1);
        }

        public void SelectColumn(int intColumnIndex)
        {
            SelectColumns(intColumnIndex, 1);
        }

        /// <summary>
        /// Goto scrolls the row or column into view; the selection stays as it is.
        /// </summary>
        public void GotoColumn(int intColumnIndex)
        {
            EnsureColumnVisible(intColumnIndex);
        }

        public void GotoColumn(Column columnGoto)
        {
            EnsureColumnVisible(columnGoto);
        }

        public void GotoRow(int intRowIndex)
        {
            EnsureRowVisible(intRowIndex);
        }

        public IReportSource CreateSelectionView()
        {
            return Selection.CreateSelectionView();
        }

        public ICellIterator CreateIterator()
        {
            return Selection.CreateIterator();
        }

        /// <summary>
        /// Changes the font size by nOffset points, so +1 zooms in and -1 zooms out.
        /// </summary>
        public void Zoom(float nOffset)
        {
            Font = new Font(Font.FontFamily, Math.Max(1f, Font.Size + nOffset), Font.Style);
        }
    }
}
