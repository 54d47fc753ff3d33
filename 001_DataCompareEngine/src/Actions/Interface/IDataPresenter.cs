using System;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Constant;

namespace DataCompare.Engine.Actions.Interface
{

    /// <summary>
    /// Provides the connection between the data command actions and the data presenter.
    /// </summary>
    public interface IDataPresenter
    {

        /// <summary>
        /// Returns the row count of the the data grid control.
        /// </summary>
        int RowCount { get; }

        /// <summary>
        /// Returns the colunn count of the data grid control.
        /// </summary>
        int ColumnCount { get; }

        /// <summary>
        /// Returns or sets the selection of the data grid control.
        /// </summary>
        /// <remarks>
        /// The selection is a set of cell coordinates with in the bounds of the grid control.
        /// </remarks>
        CellSelection Selection { get; set; }

        /// <summary>
        /// When true, the grid takes no edits.
        /// </summary>
        bool ReadOnly { get; set; }

        /// <summary>
        /// Responsible for tracking if it is processing.
        /// </summary>
        bool IsProcessing { get; }
        /// <summary>
        /// The document view the grid presents.
        /// </summary>
        DataCompare.Engine.Document.Interface.IDataView DocumentView { get; }
        /// <summary>
        /// These visible-row values are null when no row is shown or the grid is not laid out.
        /// </summary>
        Nullable<int> TopVisibleRow { get; }
        Nullable<int> BottomVisibleRow { get; }
        /// <summary>
        /// Null when no column or row is frozen.
        /// </summary>
        Nullable<int> FrozenColumn { get; }
        Nullable<int> FrozenRow { get; }
        bool IsEditorVisible { get; }

        void SelectColumns(int column, int count);

        void SelectRows(int row, int count);

        void SelectCells(CellRect cellRect);

        void SelectAll(bool select);

        void CheckSelection();

        void ShowSelection(CellSelection documentLeftSelection);
        void ShowColumnEditor();
        void ShowCellEditor(bool overWrite);
        void HideCellEditor(bool saveValue);
        /// <summary>
        /// The Set methods return true when the setting was applied.
        /// </summary>
        bool SetRowHeightMode(LineSizeMode lineSizeMode);
        LineSizeMode GetRowHeightMode();
        /// <summary>
        /// Font size in points before any zoom is applied, the reference for zoom reset.
        /// </summary>
        double GetBaseFontSizePoints();
        bool SetFontSizePoints(double newFontSize);
        double GetFontSizePoints();
        bool SetFontSize(double newFontSize);
        double GetFontSize();
        /// <summary>
        /// Null removes the column freeze.
        /// </summary>
        void ColumnsFreeze(Nullable<int> column);

        /// <summary>
        /// Null removes the row freeze.
        /// </summary>
        void RowsFreeze(Nullable<int> row);

        void GotoColumn(int column);

        void GotoRow(int row);

        void GotoCell(Cell cell);

        bool SetRowHeaderVisible(bool maxWidthPerc);
        bool GetRowHeaderVisible();
        bool SetMaxColumnWidthPerc(double maxWidthPerc);
        double GetMaxColumnWidthPerc();
        bool SetMaxRowHeightPerc(double maxHeightPerc);
        double GetMaxRowHeightPerc();
        void AutoSizeColumns(bool allColumns);
        void AutoSizeRows();
        void RedrawAll();
    }
}
