/*
 * The grid control gets its row and column counts from the model, along with one presenter for the
 * grid header, each column header, each row header and each cell. Every request names the asking
 * view and a CellState, so one model can serve several attached views. Edits of column headers and
 * cells, and drag-fills, each run as a Begin call followed by Commit or Cancel.
 */
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Constant;

namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Interface
{
    /// <summary>
    /// The data behind a grid control: its size, the presenter of each cell and header, and the
    /// answers to the control's edits, scrolling and commands.
    /// </summary>
    public interface IFastGridModel
    {
        int ColumnCount { get; }
        int RowCount { get; }

        /// <summary>
        /// The same call serves drawing and sizing, and the CellState flags tell which one is
        /// wanted.
        /// </summary>
        ICellPresenter GetGridHeader(ITextGridView view, CellState cellStatus);
        ICellPresenter GetColumnHeader(ITextGridView view, int column, CellState cellStatus);
        ICellPresenter GetRowHeader(ITextGridView view, int row, CellState cellStatus);
        ICellPresenter GetCell(ITextGridView view, int row, int column, CellState cellStatus);

        void AttachView(ITextGridView view);
        void DetachView(ITextGridView view);

        /// <summary>
        /// In TextGridModelBase, null is the default for frozen columns and stands for no frozen
        /// rows until SetFrozenRow sets them.
        /// </summary>
        int? GetFrozenColumns();
        int? GetFrozenRows();

        void ColumnWidthChanged(int columnIndex, double newColumnWidth);
        void ColumnScrollChanged(double scrollPosition, double scrollPositionPerc);
        void TopRowVisibleChanged(int topRow);

        /// <summary>
        /// In TextGridModelBase a null result means the header or cell cannot be edited.
        /// </summary>
        string BeginColumnEdit(ITextGridView view, int column);
        void CommitColumnEdit(ITextGridView view, int column, string value);
        void CancelColumnEdit(ITextGridView view, int column);
        string BeginCellEdit(ITextGridView view, int row, int column);
        void CommitCellEdit(ITextGridView view, int row, int column, string value);
        void CancelCellEdit(ITextGridView view, int row, int column);
        void EditingValueChanged(ITextGridView view);

        /// <summary>
        /// In TextGridModelBase a false result refuses the fill.
        /// </summary>
        bool BeginDragFill(ITextGridView view, CellRect source);
        void CommitDragFill(ITextGridView view, CellRect source, CellRect fill);
        void CancelDragFill(ITextGridView view, CellRect source);

        /// <summary>
        /// The handled flag is passed by ref so the model can mark the command as taken, and
        /// TextGridModelBase leaves it unchanged.
        /// </summary>
        void HandleCommand(ITextGridView view, CommandAction commandAction, Cell address, object commandParameter, ref bool handled);
    }
}
