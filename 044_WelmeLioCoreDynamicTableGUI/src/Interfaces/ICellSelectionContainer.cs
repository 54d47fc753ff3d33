/*
 * Contract for a grid that owns a selection over an IReportSource. The edit commands cast target
 * controls to it to read DataSource and Selection, reset the selection after an edit with the
 * Select methods, and move the cursor with the Goto methods.
 */
using WelmeLio.Core.DynamicTable.CellOperation;
using WelmeLio.Core.DynamicTable.Interfaces;
using ReportSource = WelmeLio.Core.DynamicTable.ReportSource;

namespace WelmeLio.Core.DynamicTable.GUI.Interfaces
{
    public interface ICellSelectionContainer
    {
        IReportSource DataSource { get; }

        ICell CurrentCell { get; }
        ICellSelection Selection { get; }

        int LastColumnIndexHit { get; }

        void SelectAll(bool bSelected);

        void SelectCell(Cell cellSelect);
        void SelectCells(CellRect cellRectSelect);
        void SelectRow(int intRowIndex);
        void SelectRows(int intRowIndex, int intCount);
        void SelectColumn(int intColumnIndex);
        void SelectColumn(ReportSource.Column columnSelect);
        void SelectColumns(int intColumnIndex, int intCount);

        void GotoColumn(int intColumnIndex);
        void GotoColumn(ReportSource.Column columnGoto);
        void GotoRow(int intRowIndex);

        IReportSource CreateSelectionView();
        ICellIterator CreateIterator();
    }
}
