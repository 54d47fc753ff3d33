/*
 * Holds the state a presenter carries while it shows one grid cell: column, row and CellState,
 * optional column and row IDs, background and decoration colors, tooltip text and mode, and the
 * number of right-aligned blocks. Relocate moves the presenter to a cell. When anything has
 * changed or a reset is forced, Relocate calls ResetState, which puts every optional setting back
 * to its default, so a reused presenter carries nothing over from the previous cell. Derived
 * classes supply the blocks through BlockCount and GetBlock.
 */
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Constant;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Interface;
using System.Windows.Media;

namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Support.Presenter
{
    public abstract class CellPresenterBase : ICellPresenter
    {
        int _requestedColumn;
        uint? _requestedColumnID;

        int _requestedRow;
        ulong? _requestedRowID;

        CellState _cellStatus;
        Color? _backgroundColor;
        CellDecoration _decoration;
        Color? _decorationColor;
        string _toolTipText;
        TooltipVisibilityMode _toolTipVisibility;
        int _rightAlignBlockCount;

        protected CellPresenterBase()
        {
            ResetState();
        }

        #region ICellValue Members
        public int Column => _requestedColumn;

        /// <summary>
        /// Falls back to the column index when no ID was set, so a presenter at column 3 with no ID
        /// reports ColumnID 3; RowID works the same way, and ResetState clears any ID that was set.
        /// </summary>
        public uint ColumnID
        {
            get => _requestedColumnID ?? (uint)_requestedColumn;
            set => _requestedColumnID = value;
        }

        public int Row => _requestedRow;

        public ulong RowID
        {
            get => _requestedRowID ?? (ulong)_requestedRow;
            set => _requestedRowID = value;
        }

        public CellState CellStatus => _cellStatus;

        public Color? BackgroundColor
        {
            get => _backgroundColor;
            set => _backgroundColor = value;
        }

        public CellDecoration Decoration
        {
            get => _decoration;
            set => _decoration = value;
        }

        public Color? DecorationColor
        {
            get => _decorationColor;
            set => _decorationColor = value;
        }

        public string ToolTipText
        {
            get => _toolTipText;
            set => _toolTipText = value;
        }

        public TooltipVisibilityMode ToolTipVisibility
        {
            get => _toolTipVisibility;
            set => _toolTipVisibility = value;
        }

        /// <summary>
        /// Gets or sets the number of blocks to be right aligned
        /// </summary>
        public int RightAlignBlockCount { get => _rightAlignBlockCount;
            set => _rightAlignBlockCount = value;
        }
        #endregion ICellValue Members

        #region Abstract Memebers
        public abstract int BlockCount { get; }

        public abstract ICellPresenterSegment GetBlock(int blockIndex);
        #endregion Abstract Memebers

        #region Public Functions 

        /// <summary>
        /// Column, row and status change only here. When all three match the current values and
        /// forceReset is false, the colors, tooltip and IDs already set for this cell survive the
        /// call.
        /// </summary>
        public void Relocate(int requestedColumn, int requestedRow, CellState cellStatus, bool forceReset)
        {
            if ((!Equals(_requestedColumn, requestedColumn) ||
                 !Equals(_requestedRow, requestedRow) ||
                 !Equals(_cellStatus, cellStatus)) || forceReset)
            {
                _requestedColumn = requestedColumn;
                _requestedRow = requestedRow;
                _cellStatus = cellStatus;
                ResetState();
            }
        }

        /// <summary>
        /// Leaves column, row and status alone, which is why Relocate assigns them before calling
        /// it; the tooltip mode returns to OnlyWhenTrimmed and the right-aligned count to 0.
        /// </summary>
        protected virtual void ResetState()
        {
            _requestedColumnID = default;
            _requestedRowID = default;
            _backgroundColor = default;
            _decoration = CellDecoration.None;
            _decorationColor = default;
            _toolTipText = default;
            _toolTipVisibility = TooltipVisibilityMode.OnlyWhenTrimmed;
            _rightAlignBlockCount = 0;
        }

        public string GetEditText() => null;
         
        public void SetEditText(string value)
        {
           
        }

        #endregion Public Functions
    }
}
