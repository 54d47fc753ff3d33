/*
 * A model uses these calls to scroll, resize, edit and refresh each view attached to it.
 * TextGridModelBase passes its own changes on to every view in its list. For the setters it ORs
 * the bool results, so its answer is true when any view reports a change.
 */
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Constant;

namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Interface
{
    /// <summary>
    /// The grid control as its model sees it: scrolling, sizing, inline editing and change notices.
    /// </summary>
    public interface ITextGridView
    {
        bool IsEditing { get; }
        string EditingCellValue { get; }

        /// <summary>
        /// These setters return bool, which TextGridModelBase ORs across its views.
        /// </summary>
        bool SetColumnScrollPercent(double scrollPositionPerc);
        int GetTopRowVisible();
        bool SetTopRowVisible(int topRow);
        int GetBottomRowVisible();

        void ShowInlineColumnEditor();
        void ShowInlineCellEditor(bool overWrite);
        /// <summary>
        /// By default the cell value is saved when the editor closes.
        /// </summary>
        void HideInlineEditor(bool saveCellValue = true);

        bool SetRowHeaderVisible(bool rowHeaderVisible);
        bool GetRowHeaderVisible();
        bool SetRowHeightMode(LineSizeMode lineSizeMode);
        LineSizeMode GetRowHeightMode();
        bool SetColumnWidth(int column, double newColumnWidth);
        bool SetFontSizePoints(double newFontSize);
        double GetFontSizePoints();
        bool SetFontSize(double newFontSize);
        double GetFontSize();
        bool SetMaxColumnWidthPerc(double maxWidthPerc);
        double GetMaxColumnWidthPerc();
        bool SetMaxRowHeightPerc(double maxHeightPerc);
        double GetMaxRowHeightPerc();

        /// <summary>
        /// TextGridModelBase holds back NotifyRefresh and NotifyAddedRows while HoldNotify is
        /// active. Once the hold count falls to zero it sends one of them, and a refresh wins over
        /// added rows.
        /// </summary>
        void InvalidateAll();
        void NotifyRefresh();
        void NotifyAddedRows();

        void AutoSizeVisibleColumns(bool allColumns);
        void AutoSizeVisibleRows();
        void ScrollModelIntoView(Cell cell);
    }
}
