/*
 * Describes an object that owns a current cell and a selection over a data source. Selection can
 * be set for everything, a single cell, a rectangle, or ranges of rows or columns, and the current
 * position can be moved to a row or column. Column operations take either an index or a Column
 * object, and the container can also produce a view or an iterator over what is selected.
 */
using WelmeLio.Core.DynamicTable.CellOperation;
using WelmeLio.Core.DynamicTable.Interfaces;
using WelmeLio.Core.DynamicTable.ReportSource;

namespace WelmeLio.Core.DynamicTable.Grid.Interfaces
{
    public interface ICellSelectionContainer
    {
        #region Properties.

        IReportSource DataSource { get; }

        ICell CurrentCell { get; }

        ICellSelection Selection { get; }

        int LastColumnIndexHit { get; }

        #endregion Properties.
        #region Operation.

        void SelectAll(bool bSelected);

        void SelectCell(Cell cellSelect);

        void SelectCells(CellRect cellRectSelect);

        void SelectRow(int intRowIndex);

        void SelectRows(int intRowIndex, int intCount);

        void SelectColumn(int intColumnIndex);

        void SelectColumn(Column columnSelect);

        void SelectColumns(int intColumnIndex, int intCount);

        void GotoColumn(int intColumnIndex);

        void GotoColumn(Column columnGoto);

        void GotoRow(int intRowIndex);

        IReportSource CreateSelectionView();

        ICellIterator CreateIterator();

        #endregion Operation.
    }
}
