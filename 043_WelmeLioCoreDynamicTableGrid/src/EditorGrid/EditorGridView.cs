/*
 * A scrollable WinForms grid control that paints a View's rows and columns itself, with numbered
 * row headers, sortable column headers, hover shading, a selection and in-place cell editors.
 * Data-source events and property setters mostly raise flags (_bUpdateResources, _bReIndexTopRow,
 * _bAutoWidth, _bUpdateLayout) and invalidate. OnPaint then rebuilds resources, re-anchors the top
 * row, auto-sizes and lays out, in that order, before drawing cells and then headers over them.
 * Vertical scrolling is counted in text lines: row heights are stored as line counts and
 * multiplied by _intLineHeight, while horizontal scrolling is a pixel offset that is 0 or
 * negative. Mouse and keyboard input go through hit testing to a current cell and a trailing
 * anchor cell, and the span between them is the selection. An open editor is a child control over
 * its cell; while it is open, GetRowHeight and GetColumnWidth grow that row and column to the
 * editor's size, until Editor_Close commits or discards the value.
 */
using WelmeLio.Core.DynamicTable.Extensions;
using WelmeLio.Core.DynamicTable.Grid.Editors;
using WelmeLio.Core.DynamicTable.Grid.Events;
using WelmeLio.Core.DynamicTable.ReportSource;
using WelmeLio.Core.DynamicTable.Grid.Properties;
using WelmeLio.Core.DynamicTable.CellOperation;
using WelmeLio.Core.DynamicTable.Grid.CallBacks;
using WelmeLio.Core.DynamicTable.ReportSource.RowManipulation;
using WelmeLio.Core.DynamicTable.ReportSource.Views;
using WelmeLio.Core.DynamicTable.Events;
using WelmeLio.Core.DynamicTable.Interfaces;
using WelmeLio.Core.Forms.Extensions;
using WelmeLio.Core.Rendering;
using WelmeLio.Core.Rendering.ColorControl.Extensions;
using WelmeLio.Core.Text.Extensions;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Text;
using System.Windows.Forms;
using WelmeLio.Core.Rendering.ColorControl;
using View = WelmeLio.Core.DynamicTable.ReportSource.Views.View;

namespace WelmeLio.Core.DynamicTable.Grid.EditorGrid
{
    public partial class EditorGridView
        : ScrollableControl
          , ISupportInitialize
    {
        #region Internal declarations

        /// <summary>
        /// What a captured left-button drag is doing: resizing at a column or row header edge, or
        /// extending the selection; None when no drag is active.
        /// </summary>
        private enum DragAction
        {
            ColumnHeaderSize,
            RowHeaderSize,
            Select,
            None
        }

        /// <summary>
        /// Region that a hit test places a point in. The Size members mark the 5-pixel bands at
        /// header edges, where dragging resizes instead of selecting.
        /// </summary>
        private enum GridRegion
        {
            HeaderEmpty,
            ColumnHeader,
            ColumnHeaderSize,
            RowHeader,
            RowHeaderSize,
            Cell,
            None
        }

        /// <summary>
        /// How a header relates to the selection: Full when its whole column or row is selected (or
        /// everything is), Cell when only some cells in it are, None otherwise. The value picks the
        /// header brush and text color.
        /// </summary>
        protected enum SelectionScope
        {
            Full,
            Cell,
            None
        }

        /// <summary>
        /// Row height mode. SingleLine clears stored heights once when chosen. Expand re-measures
        /// the visible rows on every paint and turns off row-edge resizing. None leaves heights as
        /// they are.
        /// </summary>
        public enum AutoHeight
        {
            SingleLine,
            Expand,
            None
        }

        /// <summary>
        /// Result of UpdateHitTest: the region, the column and row under the point (-1 on an axis
        /// that falls in a header strip) and that cell's rectangle in client pixels.
        /// </summary>
        private struct HitTestInfo
        {
            public GridRegion GridRegion;
            public Cell Cell;
            public Rectangle Area;
        }
        #endregion

        #region Member declarations

        private bool _bReadOnly;
        private AutoHeight _autoHeightRows = AutoHeight.None;
        /// <summary>
        /// When set, double-clicking a column header changes the view's row sort.
        /// </summary>
        private bool _bInternalSort;
        private bool _bShowLineNumbers = true;
        /// <summary>
        /// Composite format for row numbers, rebuilt by UpdateLineNumberFormat with one zero per
        /// digit of the row count.
        /// </summary>
        private string _strLineNumFormat = string.Empty;
        private View _viewSource;
        private readonly ColumnWidthCollection _columnWidths;
        private readonly RowHeightCollection _rowHeights;
        private int _intColumnHeaderHeight = 20;
        /// <summary>
        /// A value of -1 matches no real digit count, so UpdateLineNumberFormat remeasures the row
        /// header on the next paint.
        /// </summary>
        private int _intRowHeaderDigits = -1;
        private int _intRowHeaderWidth = 20;
        /// <summary>
        /// Pixel height of one text line. Every row height and the vertical offset are whole
        /// multiples of it.
        /// </summary>
        private int _intLineHeight = 20;
        /// <summary>
        /// Index of the first row drawn. Together with _intTopRowLineOffset, the number of that
        /// row's lines scrolled above the header, it encodes _intVirticalOffset.
        /// </summary>
        private int _intTopVisibleRow;
        private int _intTopRowLineOffset;
        /// <summary>
        /// Whole lines that fit in the cell area, set by UpdateLayout; -1 until the first layout.
        /// </summary>
        private int _intNumberVisibleLines = -1;
        private ScrollBar _sbVirtical;
        private ScrollBar _sbHorizontal;
        /// <summary>
        /// Runs every 50 ms while a mouse drag holds capture, to auto-scroll a selection drag.
        /// </summary>
        private Timer _timScollTimer;
        private ToolTip _toolTip;
        /// <summary>
        /// Base color for cell text that contains a line break.
        /// </summary>
        private Color _colForeColorML = Color.Blue;
        private Color _colAltBackColor = Color.Honeydew;
        private Color _colPreviewHighlight = Color.Yellow;
        /// <summary>
        /// The header and cell text colors below are overwritten by UpdateDynamicResources every
        /// time resources are rebuilt.
        /// </summary>
        private Color _colHeaderColText = Color.Transparent;
        /// <summary>
        /// Brush and pen holders receive new instances in UpdateDynamicResources, are passed
        /// directly to the drawing calls and are disposed in Dispose.
        /// </summary>
        private readonly ResourceHolder<Brush> _brHeaderColText = new ResourceHolder<Brush>();
        private Color _colHeaderRowText = Color.Transparent;
        private readonly ResourceHolder<Brush> _brHeaderBackFlat = new ResourceHolder<Brush>();
        private readonly ResourceHolder<Brush> _brHeaderBackColumn = new ResourceHolder<Brush>();
        private readonly ResourceHolder<Brush> _brHeaderBackColumnSel = new ResourceHolder<Brush>();
        private readonly ResourceHolder<Brush> _brHeaderBackRow = new ResourceHolder<Brush>();
        private readonly ResourceHolder<Brush> _brHeaderBackRowSel = new ResourceHolder<Brush>();
        private Color _colNormalText = Color.Transparent;
        private Color _colReadOnlyText = Color.Transparent;
        private Color _colHightlightText = Color.Transparent;
        private Color _colNormalMLText = Color.Transparent;
        private Color _colReadOnlyMLText = Color.Transparent;
        private readonly ResourceHolder<Brush> _brNormalBack = new ResourceHolder<Brush>();
        private readonly ResourceHolder<Brush> _brNormalBackAlt = new ResourceHolder<Brush>();
        private readonly ResourceHolder<Brush> _brHighLightBack = new ResourceHolder<Brush>();
        private readonly ResourceHolder<Brush> _brHighLightBackAlt = new ResourceHolder<Brush>();
        private readonly ResourceHolder<Brush> _brPreviewHightlighBack = new ResourceHolder<Brush>();
        private readonly ResourceHolder<Pen> _penCellBorder = new ResourceHolder<Pen>();
        private readonly ResourceHolder<Pen> _penCellBorderThick = new ResourceHolder<Pen>();
        private readonly ResourceHolder<Brush> _brShadeLight = new ResourceHolder<Brush>();
        /// <summary>
        /// Client-pixel regions recomputed by UpdateLayout. OnPaint trims _rectVisibleCellArea to
        /// the extent actually covered by columns and rows, and that rectangle bounds cell hit
        /// testing.
        /// </summary>
        private Rectangle _rectHeaderEmptyArea;
        private Rectangle _rectColumnHeaderArea;
        private Rectangle _rectRowHeaderArea;
        private Rectangle _rectCellArea;
        private Rectangle _rectVisibleCellArea;
        /// <summary>
        /// Horizontal scroll in pixels, kept at 0 or below; the horizontal scroll bar value is its
        /// negation.
        /// </summary>
        private int _intHorizontalOffset;
        /// <summary>
        /// Vertical scroll in text lines from the first row; the vertical scroll bar value follows
        /// it.
        /// </summary>
        private int _intVirticalOffset;
        private Cell _cellLastHit = Cell.Empty;
        private Cell _cellMouseOver = Cell.Empty;
        private HitTestInfo _htiLastPosition;
        private readonly EditorGridSelection _selCurrent;
        private Control _controlEditor;
        /// <summary>
        /// Set when typing a printable key opened the editor. Return then commits and moves the
        /// current cell down, or up with Shift.
        /// </summary>
        private bool _bDirectEdit;
        private DragAction _dragAction = DragAction.None;
        /// <summary>
        /// Left or top pixel edge of the column or row being resized; -1 when no resize drag is
        /// running.
        /// </summary>
        private int _intDragMarker = -1;
        /// <summary>
        /// Requests that _intTopVisibleRow be recomputed from row 0 for the current
        /// _intVirticalOffset, after rows were removed, updated, reset or re-sorted.
        /// </summary>
        private bool _bReIndexTopRow;
        private bool _bUpdateResources = true;
        private bool _bUpdateLayout = true;
        private bool _bAutoWidth = true;
        /// <summary>
        /// True while Editor_Open runs, so a pending top-row re-index in that window does not close
        /// the editor being built.
        /// </summary>
        private bool _bCreatingEditor;
        private Cell _cellEditing = Cell.Empty;
        /// <summary>
        /// Anchor of the selection; the selection spans from it to _cellSelCurrent.
        /// </summary>
        private Cell _cellSelTrailing = Cell.Empty;
        private Cell _cellSelCurrent = Cell.Empty;
        private CellPreviewAdjustmentDelegate _delegatePreviewAdjustment;
        /// <summary>
        /// One instance reused for every painted cell while a preview delegate is set.
        /// </summary>
        private CellPreviewAdjustment _cellPreviewAdjustment;
        /// <summary>
        /// Display strings longer than this are not measured, are not passed to the preview
        /// delegate, and are truncated when painted, with an information icon.
        /// </summary>
        private const int MAX_STRING_SIZE = 4816;
        /// <summary>
        /// Lower bound on the measured line height. ResetState derives its 20-pixel defaults as
        /// five times this value.
        /// </summary>
        private const int MIN_LINE_HEIGHT = 4;

        /// <summary>
        /// A display string that contains either character is painted in the ML text colors.
        /// </summary>
        private readonly char[] NEW_LINE_CHARS = new[]
        {
            '\r',
            '\n'
        };

        #endregion

        #region Constructor / Destructor
        /// <summary>
        /// Creates the column, row and selection helpers bound to this grid, switches on owner
        /// drawing with double buffering, and adds the two scroll bars as child controls. The
        /// scroll timer is created disabled and is only enabled while a mouse drag holds capture.
        /// </summary>
        public EditorGridView()
            : base()
        {
            _columnWidths = new ColumnWidthCollection(this);
            _rowHeights = new RowHeightCollection(this);
            _selCurrent = new EditorGridSelection(this);
            // UserPaint with AllPaintingInWmPaint routes all drawing through OnPaint, and
            // ResizeRedraw repaints the whole control on resize.
            SetStyle(
                ControlStyles.UserPaint
                | ControlStyles.ResizeRedraw
                | ControlStyles.Selectable
                | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.DoubleBuffer,
                true);
            SuspendLayout();
            _sbHorizontal = new HScrollBar();
            _sbHorizontal.Scroll += _sbHorizontal_Scroll;
            Controls.Add(_sbHorizontal);
            _sbVirtical = new VScrollBar();
            _sbVirtical.Scroll += _sbVirtical_Scroll;
            Controls.Add(_sbVirtical);
            _timScollTimer = new Timer();
            _timScollTimer.Interval = 50;
            _timScollTimer.Enabled = false;
            _timScollTimer.Tick += _timScollTimer_Tick;
            _toolTip = new ToolTip();
            ResumeLayout();
            InitialiseStaticResources();
        }
        
        /// <summary>
        /// Setting DataSource to null first closes any editor and removes this control's handlers
        /// from the view's events, so the view no longer references this control. Child components
        /// and every brush and pen holder are disposed after that.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DataSource = null;
                if (_timScollTimer != null)
                {
                    _timScollTimer.Dispose();
                    _timScollTimer = null;
                }
                if (_toolTip != null)
                {
                    _toolTip.Dispose();
                    _toolTip = null;
                }
                if (_sbHorizontal != null)
                {
                    _sbHorizontal.Dispose();
                    _sbHorizontal = null;
                }
                if (_sbVirtical != null)
                {
                    _sbVirtical.Dispose();
                    _sbVirtical = null;
                }
                _brHeaderColText.Dispose();
                _brHeaderBackFlat.Dispose();
                _brHeaderBackColumn.Dispose();
                _brHeaderBackColumnSel.Dispose();
                _brHeaderBackRow.Dispose();
                _brHeaderBackRowSel.Dispose();
                _brNormalBack.Dispose();
                _brNormalBackAlt.Dispose();
                _brHighLightBack.Dispose();
                _brHighLightBackAlt.Dispose();
                _brPreviewHightlighBack.Dispose();
                _penCellBorder.Dispose();
                _penCellBorderThick.Dispose();
                _brShadeLight.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Returns all view-dependent state to its starting values and raises every rebuild flag,
        /// so the next paint remeasures fonts, recomputes the row number width, auto-sizes the
        /// columns and lays out again. The DataSource setter calls it after unhooking the old view.
        /// </summary>
        private void ResetState()
        {
            _rowHeights.Reset();
            _columnWidths.Reset();
            _selCurrent.Refresh();
            // Five times MIN_LINE_HEIGHT gives 20 pixels, the same as the field initialisers;
            // UpdateDynamicResources later replaces these values with measured ones.
            _intColumnHeaderHeight = MIN_LINE_HEIGHT * 5;
            _intRowHeaderDigits = -1;
            _intRowHeaderWidth = MIN_LINE_HEIGHT * 5;
            _intLineHeight = MIN_LINE_HEIGHT * 5;
            _intTopVisibleRow = 0;
            _intTopRowLineOffset = 0;
            _intNumberVisibleLines = -1;
            _intHorizontalOffset = 0;
            _intVirticalOffset = 0;
            _cellLastHit = Cell.Empty;
            _cellMouseOver = Cell.Empty;
            _cellSelTrailing = Cell.Empty;
            _cellSelCurrent = Cell.Empty;
            _selCurrent.Refresh();
            _dragAction = DragAction.None;
            _intDragMarker = -1;
            _cellEditing = Cell.Empty;
            // The reference is dropped without disposing it; the DataSource setter has already
            // closed any editor before calling this method.
            _controlEditor = null;
            _bUpdateResources = true;
            _bReIndexTopRow = false;
            _bUpdateLayout = true;
            _bAutoWidth = true;
            _bCreatingEditor = false;
        }

        #endregion

        #region Propertys
        
        /// <summary>
        /// Swapping the view closes any open editor without saving, moves the five change handlers
        /// from the old view to the new one and resets all state. For a non-null view it also makes
        /// cell (0, 0) current and repaints. Assigning the same view again does nothing.
        /// </summary>
        public View DataSource
        {
            get
            {
                return _viewSource;
            }
            set
            {
                if (!Equals(_viewSource, value))
                {
                    // Closing with false discards the pending edit instead of writing it into the
                    // outgoing view.
                    Editor_Close(false);
                    if (_viewSource != null)
                    {
                        _viewSource.Columns.ColumnChange -= Columns_ColumnChanged;
                        _viewSource.Rows.RowChange -= Rows_RowChanged;
                        _viewSource.Rows.BlockMove -= Rows_BlockMove;
                        _viewSource.Rows.RowBlockChange -= Rows_RowBlockChange;
                        _viewSource.Rows.RowSortChanged -= Rows_SortChanged;
                    }
                    _viewSource = value;
                    ResetState();
                    if (_viewSource != null)
                    {
                        _viewSource.Columns.ColumnChange += Columns_ColumnChanged;
                        _viewSource.Rows.RowChange += Rows_RowChanged;
                        _viewSource.Rows.BlockMove += Rows_BlockMove;
                        _viewSource.Rows.RowBlockChange += Rows_RowBlockChange;
                        _viewSource.Rows.RowSortChanged += Rows_SortChanged;
                        // bSetTrailing true makes (0, 0) both current and anchor. bEnsureVisible
                        // false avoids scrolling before any layout exists.
                        SetCurrentCell(new Cell(0, 0), true, false);
                        Invalidate();
                    }
                }
            }
        }
        
        /// <summary>
        /// Choosing SingleLine clears stored row heights and schedules a re-index and a layout.
        /// Choosing Expand only repaints, and OnPaint then re-measures the visible rows on each
        /// paint. Switching to None keeps the current heights and does not repaint.
        /// </summary>
        public AutoHeight AutoHeightMode
        {
            get
            {
                return _autoHeightRows;
            }
            set
            {
                if (_autoHeightRows != value)
                {
                    _autoHeightRows = value;
                    if (_autoHeightRows == AutoHeight.SingleLine)
                    {
                        _rowHeights.Reset();
                        _bReIndexTopRow = true;
                        _bUpdateLayout = true;
                    }
                    if (_autoHeightRows != AutoHeight.None)
                    {
                        Invalidate();
                    }
                }
            }
        }
        
        /// <summary>
        /// A change sets the digit count to -1, so UpdateLineNumberFormat recomputes the row header
        /// width, which in turn rebuilds resources and layout.
        /// </summary>
        public bool ShowLineNumbers
        {
            get
            {
                return _bShowLineNumbers;
            }
            set
            {
                if (_bShowLineNumbers != value)
                {
                    _bShowLineNumbers = value;
                    _intRowHeaderDigits = -1;
                    _bUpdateResources = true;
                    _bUpdateLayout = true;
                    Invalidate();
                }
            }
        }
        
        /// <summary>
        /// Turning read-only on discards any open edit; Editor_Open refuses to open an editor while
        /// it is set.
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                return _bReadOnly;
            }
            set
            {
                if (_bReadOnly != value)
                {
                    _bReadOnly = value;
                    if (_bReadOnly)
                    {
                        Editor_Close(false);
                    }
                }
            }
        }
        
        public ColumnWidthCollection ColumnWidths
        {
            get
            {
                return _columnWidths;
            }
        }
        
        public RowHeightCollection RowHeights
        {
            get
            {
                return _rowHeights;
            }
        }
        
        /// <summary>
        /// Marks brushes and text colors for rebuild. The base setter raises the change event, and
        /// OnForeColorChanged sets the same flag.
        /// </summary>
        public override Color ForeColor
        {
            get
            {
                return base.ForeColor;
            }
            set
            {
                if (!Equals(base.ForeColor, value))
                {
                    _bUpdateResources = true;
                    base.ForeColor = value;
                }
            }
        }
        
        /// <summary>
        /// Feeds the text colors used for cells whose text contains a line break. A change rebuilds
        /// resources on the next paint.
        /// </summary>
        public Color ForeColorML
        {
            get
            {
                return _colForeColorML;
            }
            set
            {
                if (!Equals(_colForeColorML, value))
                {
                    _bUpdateResources = true;
                    _colForeColorML = value;
                    Invalidate();
                }
            }
        }
        
        public override Color BackColor
        {
            get
            {
                return base.BackColor;
            }
            set
            {
                if (!Equals(base.BackColor, value))
                {
                    _bUpdateResources = true;
                    base.BackColor = value;
                }
            }
        }
        
        public Color AlternatingBackColor
        {
            get
            {
                return _colAltBackColor;
            }
            set
            {
                if (!Equals(_colAltBackColor, value))
                {
                    _colAltBackColor = value;
                    _bUpdateResources = true;
                    Invalidate();
                }
            }
        }
        
        /// <summary>
        /// A fully transparent value (alpha 0) is replaced by yellow, so the stored color never has
        /// alpha 0. The brush built from it always uses alpha 160, whatever the value's own alpha.
        /// </summary>
        public Color PreviewHighlightColor
        {
            get
            {
                return _colPreviewHighlight;
            }
            set
            {
                Color colValue = value.A == 0 ? Color.Yellow : value;
                if (!Equals(_colPreviewHighlight, colValue))
                {
                    _colPreviewHighlight = colValue;
                    _bUpdateResources = true;
                    Invalidate();
                }
            }
        }
        
        /// <summary>
        /// Assigning a delegate creates the shared CellPreviewAdjustment that PaintCell fills for
        /// each cell; clearing it drops that object. PaintCell only touches the adjustment while
        /// the delegate is non-null.
        /// </summary>
        public CellPreviewAdjustmentDelegate PreviewAdjustmentDelegate
        {
            get
            {
                return _delegatePreviewAdjustment;
            }
            set
            {
                if (!Equals(_delegatePreviewAdjustment, value))
                {
                    _delegatePreviewAdjustment = value;
                    if (_delegatePreviewAdjustment != null)
                    {
                        _cellPreviewAdjustment = new CellPreviewAdjustment();
                    }
                    else
                    {
                        _cellPreviewAdjustment = null;
                    }
                    Invalidate();
                }
            }
        }
        
        /// <summary>
        /// Setting the cell makes it both current and anchor, scrolls it into view and raises
        /// SelectionChanged if it differed.
        /// </summary>
        public Cell CurrentCell
        {
            get
            {
                return _cellSelCurrent;
            }
            set
            {
                SetCurrentCell(value, true, true);
            }
        }
        
        public Cell LastHitCell
        {
            get
            {
                return _cellLastHit;
            }
        }
        
        public EditorGridSelection Selection
        {
            get
            {
                return _selCurrent;
            }
        }
        
        internal Cell TrailingCell
        {
            get
            {
                return _cellSelTrailing;
            }
        }
        
        /// <summary>
        /// Brings the four remembered cells back inside the view's bounds through ValidateFull when
        /// the view has rows and columns. When the view is empty or missing, it resets all four
        /// instead.
        /// </summary>
        internal void _TrimStoredPositions()
        {
            if (_viewSource != null)
            {
                int intColumnCount = _viewSource.Columns.Count;
                int intRowCount = _viewSource.Rows.Count;
                if (intColumnCount > 0
                    && intRowCount > 0)
                {
                    _cellLastHit.ValidateFull(intColumnCount, intRowCount);
                    _cellMouseOver.ValidateFull(intColumnCount, intRowCount);
                    _cellSelTrailing.ValidateFull(intColumnCount, intRowCount);
                    _cellSelCurrent.ValidateFull(intColumnCount, intRowCount);
                }
                else
                {
                    _cellLastHit.Reset();
                    _cellMouseOver.Reset();
                    _cellSelTrailing.Reset();
                    _cellSelCurrent.Reset();
                }
            }
            else
            {
                _cellLastHit.Reset();
                _cellMouseOver.Reset();
                _cellSelTrailing.Reset();
                _cellSelCurrent.Reset();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Invalidate followed by Update paints pending changes synchronously, so the screen shows
        /// the current state while drawing is suspended. Pair each call with EndLargeUpdate.
        /// </summary>
        public void BeginLargeUpdate()
        {
            Invalidate();
            Update();
            WelmeLio.Windows.API.Helper.ControlHelper.SuspendDrawing(this);
        }

        public void EndLargeUpdate()
        {
            WelmeLio.Windows.API.Helper.ControlHelper.ResumeDrawing(this);
        }
        
        /// <summary>
        /// Turns auto width back on, so the next OnPaint remeasures every column against the rows
        /// on screen. If auto width is already pending, nothing more is done.
        /// </summary>
        public void AutoWidthColumns()
        {
            if (!_bAutoWidth)
            {
                _bAutoWidth = true;
                Invalidate();
            }
        }
        
        /// <summary>
        /// True selects every cell (Cell.All); false clears the selection to Cell.Empty.
        /// </summary>
        public void SelectAll(bool bSet)
        {
            SetCurrentCellToAll(false, bSet);
        }
        
        /// <summary>
        /// Builds a whole-row selection from nRow through nRow + intCount - 1, with both ends
        /// clamped into the row range and column -1 on both ends. For example, nRow 3 with intCount
        /// 4 selects rows 3 to 6. A count below 1 leaves the selection unchanged.
        /// </summary>
        public void SelectRows(int nRow, int intCount)
        {
            if (intCount < 1)
            {
                return;
            }
            Cell crTopDummy = new Cell(-1, CleanRowIndex(nRow));
            Cell crTopRow = new Cell(-1, CleanRowIndex(nRow + intCount - 1));
            SetCurrentSelection(new CellRect(crTopDummy, crTopRow));
            _EnsureRowVisible(_cellSelCurrent);
        }
        
        /// <summary>
        /// Resolves the column object to its index in the view and selects that one column.
        /// </summary>
        public void SelectColumn(Column colIndex)
        {
            this.SelectColumns(_viewSource.Columns.IndexOf(colIndex), 1);
        }
        
        /// <summary>
        /// Builds a whole-column selection with row -1 on both ends, clamping both column indices
        /// into range, then scrolls the current column into view.
        /// </summary>
        public void SelectColumns(int nColumn, int intCount)
        {
            if (intCount < 1)
            {
                return;
            }
            Cell crLeftColumn = new Cell(CleanColumnIndex(nColumn), -1);
            Cell crRightColumn = new Cell(CleanColumnIndex(nColumn + intCount - 1), -1);
            SetCurrentSelection(new CellRect(crLeftColumn, crRightColumn));
            _EnsureColumnVisible(_cellSelCurrent);
        }
        
        public void SelectCell(Cell crTarget)
        {
            this.SetCurrentCell(Cell.FromICell(crTarget), true, true);
        }
        
        /// <summary>
        /// Stores the rectangle's top-left corner as the anchor and its bottom-right corner as
        /// current, without scrolling.
        /// </summary>
        public void SelectCells(CellRect crTarget)
        {
            this.SetCurrentSelection(crTarget);
        }
        
        /// <summary>
        /// Steps the current cell one column. Holding Shift keeps the anchor, so the selection
        /// grows instead of moving. ValidateFull is applied against the view's size before the
        /// move.
        /// </summary>
        public void MoveSelectionLeft()
        {
            Cell cellNew = _cellSelCurrent;
            cellNew.Column--;
            cellNew.ValidateFull(_viewSource.Columns.Count, _viewSource.Rows.Count);
            SetCurrentCell(cellNew, (ModifierKeys & Keys.Shift) == 0, true);
        }
        
        public void MoveSelectionRight()
        {
            Cell cellNew = _cellSelCurrent;
            cellNew.Column++;
            cellNew.ValidateFull(_viewSource.Columns.Count, _viewSource.Rows.Count);
            SetCurrentCell(cellNew, (ModifierKeys & Keys.Shift) == 0, true);
        }
        
        public void MoveSelectionUp()
        {
            Cell cellNew = _cellSelCurrent;
            cellNew.Row--;
            cellNew.ValidateFull(_viewSource.Columns.Count, _viewSource.Rows.Count);
            SetCurrentCell(cellNew, (ModifierKeys & Keys.Shift) == 0, true);
        }
        
        public void MoveSelectionDown()
        {
            Cell cellNew = _cellSelCurrent;
            cellNew.Row++;
            cellNew.ValidateFull(_viewSource.Columns.Count, _viewSource.Rows.Count);
            SetCurrentCell(cellNew, (ModifierKeys & Keys.Shift) == 0, true);
        }
        
        public void EnsureRowVisible(Row colIndex)
        {
            this.EnsureRowVisible(_viewSource.Rows.IndexOf(colIndex));
        }
        
        /// <summary>
        /// With column -1, only the row matters; _EnsureRowVisible ignores the column.
        /// </summary>
        public void EnsureRowVisible(int nRowIndex)
        {
            Cell crDummyTarget = new Cell(-1, nRowIndex);
            _EnsureRowVisible(crDummyTarget);
        }
        
        public void EnsureCellVisible(Cell cellShow)
        {
            _EnsureCellVisible(cellShow);
        }
        
        public void EnsureColumnVisible(Column colIndex)
        {
            this.EnsureColumnVisible(_viewSource.Columns.IndexOf(colIndex));
        }
        
        public void EnsureColumnVisible(int nColumnIndex)
        {
            Cell crDummyTarget = new Cell(nColumnIndex, -1);
            _EnsureColumnVisible(crDummyTarget);
        }
        
        /// <summary>
        /// Scrolls to the row's first column and opens its editor with the text selected.
        /// </summary>
        public void StartEditRow(int intRow)
        {
            Cell cellCurrent = new Cell(0, intRow);
            _EnsureCellVisible(cellCurrent);
            Editor_Open(cellCurrent, true);
        }
        
        /// <summary>
        /// Closes any open editor and commits its value.
        /// </summary>
        public void StopEditing()
        {
            Editor_Close(true);
        }
        
        public void Redraw(bool bUpdate)
        {
            Invalidate();
            if (bUpdate)
            {
                Update();
            }
        }
        
        /// <summary>
        /// CellToRow supplies the row's Y position and height. Widening the rectangle to the cell
        /// area and intersecting invalidates the row across all columns. A row whose rectangle
        /// misses the cell area invalidates nothing.
        /// </summary>
        public void RedrawRow(int intRow)
        {
            Cell cellFirst = new Cell(0, intRow);
            Rectangle rectTarget = Rectangle.Empty;
            CellToRow(ref cellFirst, ref rectTarget);
            rectTarget.Width = _rectCellArea.Width;
            rectTarget.Intersect(_rectCellArea);
            if (!rectTarget.IsEmpty)
            {
                Invalidate(rectTarget);
            }
        }
        
        public void RedrawCell(ICell cell)
        {
            Rectangle rectTarget = Rectangle.Empty;
            Cell cellCurrent = Cell.FromICell(cell);
            CellToRect(ref cellCurrent, ref rectTarget);
            rectTarget.Intersect(_rectCellArea);
            if (!rectTarget.IsEmpty)
            {
                Invalidate(rectTarget);
            }
        }
        
        /// <summary>
        /// Invalidates the union of the two corner cells' rectangles, clipped to the cell area.
        /// </summary>
        public void RedrawCells(CellRect crTarget)
        {
            Cell cellTopLeft = new Cell(crTarget.LeftColumn, crTarget.TopRow);
            Cell cellBottomRight = new Cell(crTarget.RightColumn, crTarget.BottomRow);
            Rectangle rectTopLeft = Rectangle.Empty;
            Rectangle rectBottonRight = Rectangle.Empty;
            CellToRect(ref cellTopLeft, ref rectTopLeft);
            CellToRect(ref cellBottomRight, ref rectBottonRight);
            Rectangle rectTarget = Rectangle.Union(rectTopLeft, rectBottonRight);
            rectTarget.Intersect(_rectCellArea);
            if (!rectTarget.IsEmpty)
            {
                Invalidate(rectTarget);
            }
        }
        
        public void RedrawCells()
        {
            Invalidate(_rectCellArea);
        }
        
        /// <summary>
        /// Returns client coordinates, which may lie outside the visible cell area. A column index
        /// not found leaves X and Width at 0, and row -1 maps to the column header strip.
        /// </summary>
        public Rectangle GetCellRectangle(ICell cell)
        {
            Rectangle rectTarget = Rectangle.Empty;
            Cell cellCurrent = Cell.FromICell(cell);
            CellToRect(ref cellCurrent, ref rectTarget);
            return rectTarget;
        }
        
        /// <summary>
        /// Spans the selection's bounding corners, clips the result to the cell area and converts
        /// it to screen coordinates.
        /// </summary>
        public Rectangle GetSelectionScreenRectangle()
        {
            Cell cellTopLeft = new Cell(_selCurrent.Bounds.LeftColumn, _selCurrent.Bounds.TopRow);
            Cell cellBottomRight = new Cell(_selCurrent.Bounds.RightColumn, _selCurrent.Bounds.BottomRow);
            Rectangle rectTopLeft = Rectangle.Empty;
            Rectangle rectBottonRight = Rectangle.Empty;
            CellToRect(ref cellTopLeft, ref rectTopLeft);
            CellToRect(ref cellBottomRight, ref rectBottonRight);
            Rectangle rectScreen = Rectangle.Union(rectTopLeft, rectBottonRight);
            rectScreen.Intersect(_rectCellArea);
            return RectangleToScreen(rectScreen);
        }

        /// <summary>
        /// Force a layout/redraw
        /// </summary>
        internal void DoLayoutUpdate()
        {
            _bUpdateLayout = true;
            Invalidate();
        }

        #region ISupportInitialize Members

        /// <summary>
        /// Initialisation batching needs no work here; both interface members are empty.
        /// </summary>
        void ISupportInitialize.BeginInit()
        {
        }

        void ISupportInitialize.EndInit()
        {
        }

        #endregion
        #endregion
        #region Events

        public event EventHandler SelectionChanged;
        /// <summary>
        /// Raised by each selection setter after the selection helper is refreshed and before the
        /// repaint is queued.
        /// </summary>
        protected internal virtual void OnSelectionChanged()
        {
            if (SelectionChanged != null)
            {
                SelectionChanged(this, EventArgs.Empty);
            }
        }

        public event ColumnMouseEventHandler ColumnHeaderClicked;
        /// <summary>
        /// Carries the modifier keys held at click time, so handlers can tell a plain click from a
        /// Shift or Control click.
        /// </summary>
        protected internal virtual void OnColumnHeaderClicked(int intColumn, Keys keyModifier)
        {
            if (ColumnHeaderClicked != null)
            {
                ColumnHeaderClicked(this, new ColumnMouseEventArgs(intColumn, keyModifier));
            }
        }

        public event RowMouseEventHandler RowHeaderClicked;
        protected internal virtual void OnRowHeaderClicked(int intRow)
        {
            if (RowHeaderClicked != null)
            {
                RowHeaderClicked(this, new RowMouseEventArgs(intRow));
            }
        }

        public event CellMouseEventHandler CellClicked;
        protected internal virtual void OnCellClicked(int intColumn, int intRow)
        {
            if (CellClicked != null)
            {
                CellClicked(this, new CellMouseEventArgs(intColumn, intRow));
            }
        }

        public event ColumnMouseEventHandler ColumnHeaderDoubleClicked;
        protected internal virtual void OnColumnHeaderDoubleClicked(int intColumn, Keys keyModifier)
        {
            if (ColumnHeaderDoubleClicked != null)
            {
                ColumnHeaderDoubleClicked(this, new ColumnMouseEventArgs(intColumn, keyModifier));
            }
        }

        public event RowMouseEventHandler RowHeaderDoubleClicked;
        protected internal virtual void OnRowHeaderDoubleClicked(int intRow)
        {
            if (RowHeaderDoubleClicked != null)
            {
                RowHeaderDoubleClicked(this, new RowMouseEventArgs(intRow));
            }
        }

        public event CellMouseEventHandler CellDoubleClicked;
        protected internal virtual void OnCellDoubleClicked(int intColumn, int intRow)
        {
            if (CellDoubleClicked != null)
            {
                CellDoubleClicked(this, new CellMouseEventArgs(intColumn, intRow));
            }
        }

        public event EventHandler CellEditorOpening;
        /// <summary>
        /// Raised after the editor control is created, before it is initialised or given a value.
        /// </summary>
        protected internal virtual void OnCellEditorOpening()
        {
            if (CellEditorOpening != null)
            {
                CellEditorOpening(this, EventArgs.Empty);
            }
        }

        public event CellEditEventHandler CellEditBegin;
        /// <summary>
        /// Resets bValueHandled, then lets handlers load the editor themselves. If a handler sets
        /// ValueHandled, Editor_Open does not assign the cell's current value to the editor.
        /// </summary>
        protected internal virtual void OnCellEditBegin(int intColumn, int intRow, ICellEditor iceEditor, ref bool bValueHandled)
        {
            bValueHandled = false;
            if (CellEditBegin != null)
            {
                CellEditEventArgs ceeaCommit = new CellEditEventArgs(intColumn, intRow, iceEditor);
                CellEditBegin(this, ceeaCommit);
                bValueHandled = ceeaCommit.ValueHandled;
            }
        }

        public event CellEditEventHandler CellEditCommit;
        /// <summary>
        /// Same contract when closing: if a handler sets ValueHandled, it takes over storing the
        /// value, and Editor_Close does not write the editor's CellValue into the row.
        /// </summary>
        protected internal virtual void OnCellEditCommit(int intColumn, int intRow, ICellEditor iceEditor, ref bool bValueHandled)
        {
            bValueHandled = false;
            if (CellEditCommit != null)
            {
                CellEditEventArgs ceeaCommit = new CellEditEventArgs(intColumn, intRow, iceEditor);
                CellEditCommit(this, ceeaCommit);
                bValueHandled = ceeaCommit.ValueHandled;
            }
        }

        public event EventHandler CellEditorClosed;
        /// <summary>
        /// Raised after the editor has been removed and disposed, whether or not its value was
        /// saved.
        /// </summary>
        protected internal virtual void OnCellEditorClosed()
        {
            if (CellEditorClosed != null)
            {
                CellEditorClosed(this, EventArgs.Empty);
            }
        }

        #endregion
        #region Event Handlers

        /// <summary>
        /// Keeps the width collection in step with the view's columns and defers all layout to the
        /// next paint through flags. Reset also turns auto width back on.
        /// </summary>
        private void Columns_ColumnChanged(IColumnCollection sender, ColumnChangeEventArgs e)
        {
            Column colThis;
            switch (e.Change)
            {
                case ColumnChangeType.Added:
                    // The new column is read at e.Index, so the view must already hold it when
                    // this event arrives.
                    colThis = _viewSource.Columns[e.Index];
                    _columnWidths.AddColumn(colThis);
                    _bUpdateLayout = true;
                    break;
                case ColumnChangeType.Changed:
                    _bUpdateLayout = true;
                    break;
                case ColumnChangeType.Removed:
                    // The removed column is still read at e.Index, so this event must come before
                    // the view drops it.
                    colThis = _viewSource.Columns[e.Index];
                    _columnWidths.RemoveColumn(colThis);
                    _selCurrent.Refresh();
                    _bUpdateLayout = true;
                    break;
                case ColumnChangeType.Reset:
                    _selCurrent.Refresh();
                    _bUpdateLayout = true;
                    _bAutoWidth = true;
                    break;
            }
            Invalidate();
        }

        /// <summary>
        /// Removal commits and closes the editor before the row's stored height is dropped, then
        /// schedules a top-row re-index, because rows above the view may have shifted. Reset and
        /// Cleared drop every stored height and rerun auto width.
        /// </summary>
        private void Rows_RowChanged(IRowCollection sender, RowChangeEventArgs e)
        {
            switch (e.Change)
            {
                case RowChangeType.ReSort:
                    Editor_Close(true);
                    break;
                case RowChangeType.Added:
                    // An added row extends the height collection, and the scroll bars need a new
                    // layout to cover it.
                    _rowHeights.IncRowCount();
                    _bUpdateLayout = true;
                    break;
                case RowChangeType.Removed:
                    Editor_Close(true);
                    _rowHeights.RemoveRow(e.Row);
                    _bReIndexTopRow = true;
                    _bUpdateLayout = true;
                    break;
                case RowChangeType.Updated:
                    _bReIndexTopRow = true;
                    _bUpdateLayout = true;
                    _selCurrent.Refresh();
                    break;
                case RowChangeType.Reset:
                case RowChangeType.Cleared:
                    _rowHeights.Reset();
                    _selCurrent.Refresh();
                    _bReIndexTopRow = true;
                    _bUpdateLayout = true;
                    _bAutoWidth = true;
                    break;
            }
            Invalidate();
        }

        /// <summary>
        /// The editor is committed and closed at the start of a move, so it is not left over a row
        /// that changes position; a finished move only needs a repaint.
        /// </summary>
        private void Rows_BlockMove(IRowCollection sender, BlockMoveEventEventArgs e)
        {
            switch (e.Change)
            {
                case BlockMoveEventType.Moving:
                    Editor_Close(true);
                    break;
                case BlockMoveEventType.Moved:
                    break;
            }
            Invalidate();
        }

        /// <summary>
        /// Heights are dropped in the Removing phase, while the Row objects are still available.
        /// The Removed phase then re-anchors the top row and refreshes the selection.
        /// </summary>
        private void Rows_RowBlockChange(IRowCollection sender, RowBlockChangeEventArgs e)
        {
            switch (e.Change)
            {
                case RowBlockChangeType.Removing:
                    Editor_Close(true);
                    foreach (Row rowRemove in e.Rows)
                    {
                        _rowHeights.RemoveRow(rowRemove);
                    }
                    break;
                case RowBlockChangeType.Removed:
                    _bReIndexTopRow = true;
                    _bUpdateLayout = true;
                    _selCurrent.Refresh();
                    break;
            }
            Invalidate();
        }

        /// <summary>
        /// A new sort order can put a different row at the top index, so the top row is recomputed
        /// from the line offset on the next paint.
        /// </summary>
        private void Rows_SortChanged(object sender, EventArgs e)
        {
            _bReIndexTopRow = true;
            Invalidate();
        }

        #endregion

        #region Tests
        /// <summary>
        /// Diagnostic sweep: it runs UpdateHitTest over every client pixel, then walks every row,
        /// making one cell current and forcing a synchronous paint each time.
        /// </summary>
        private void _RunScreenPointTests()
        {
            HitTestInfo htiTestResult = new HitTestInfo();
            Point pntTest = new Point();
            Cell cellRowColumn = new Cell();
            // Screen lines test
            for (pntTest.X = 0; pntTest.X < ClientRectangle.Width; pntTest.X++)
            {
                for (pntTest.Y = 0; pntTest.Y < ClientRectangle.Height; pntTest.Y++)
                {
                    UpdateHitTest(pntTest, ref htiTestResult);
                    if (htiTestResult.GridRegion == GridRegion.Cell)
                    {
                        htiTestResult.Area.Contains(pntTest); // Do this here for break point checks
                    }
                }
            }
            // Cell index test
            cellRowColumn.Column = 0;
            // The column index zigzags. With 3 columns, rows 0 to 6 visit columns 0, 1, 2, 2, 1,
            // 0, 0, holding one row at each edge before turning.
            int side = 1;
            for (cellRowColumn.Row = 0; cellRowColumn.Row < _viewSource.Rows.Count; cellRowColumn.Row++)
            {
                _EnsureCellVisible(cellRowColumn);
                // Setting both cells directly bypasses SelectionChanged and the selection helper's
                // refresh.
                _cellSelCurrent = cellRowColumn;
                _cellSelTrailing = _cellSelCurrent;
                this.Update();
                cellRowColumn.Column += side;
                if (cellRowColumn.Column >= _viewSource.Columns.Count)
                {
                    cellRowColumn.Column = _viewSource.Columns.Count - 1;
                    side = -1;
                }
                if (cellRowColumn.Column < 0)
                {
                    cellRowColumn.Column = 0;
                    side = 1;
                }
            }
        }
        #endregion
        #region Event overrides

        /// <summary>
        /// Lays out at once instead of waiting for paint, then re-clamps the vertical offset,
        /// because a taller control shows more lines and lowers the highest allowed offset.
        /// Clearing the flag first stops SetScrollLineOffset from running a second layout.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            _bUpdateLayout = false;
            UpdateLayout();
            SetScrollLineOffset(_intVirticalOffset, true);
            base.OnResize(e);
        }

        /// <summary>
        /// Handles the deferred flags in a fixed order before drawing. The row number width can
        /// change the row header width, which the row header brushes and the layout depend on, so
        /// resources come first. Re-indexing, auto width and auto height can each change sizes, so
        /// layout comes last. Cells are drawn before headers, so a partly scrolled top row that
        /// starts above the header edge is covered by the column headers.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics grPaint = e.Graphics;
            // An infinite clip region means there is nothing definite to paint, and the painting
            // below is skipped. Mono's double-buffer graphics carry no clip: there the paint
            // rectangle is the clip.
            if (grPaint.Clip.IsInfinite(grPaint))
            {
                if (e.ClipRectangle.IsEmpty)
                {
                    return;
                }
                grPaint.SetClip(e.ClipRectangle);
            }
            grPaint.TextContrast = 12;
            grPaint.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
            grPaint.SmoothingMode = SmoothingMode.HighSpeed;
            grPaint.InterpolationMode = InterpolationMode.HighQualityBicubic;
            grPaint.CompositingQuality = CompositingQuality.HighQuality;
            // A changed digit count changes _intRowHeaderWidth, which sizes the row header
            // gradient brushes.
            if (UpdateLineNumberFormat(grPaint))
            {
                _bUpdateResources = true;
            }
            if (_bUpdateResources)
            {
                _bUpdateResources = false;
                UpdateDynamicResources(grPaint);
                // Line height and header height are remeasured together with the resources, so a
                // layout must follow.
                _bUpdateLayout = true;
            }
            if (_bReIndexTopRow)
            {
                _bReIndexTopRow = false;
                // Passing !_bCreatingEditor keeps this re-index from closing an editor that is
                // being built.
                SetScrollLineOffsetAbsolute(_intVirticalOffset, !_bCreatingEditor);
            }
            if (_bAutoWidth)
            {
                _bAutoWidth = false;
                // Any changed width forces a layout; the || keeps a layout that was already
                // pending.
                _bUpdateLayout = AutoWidthAllColumns() || _bUpdateLayout;
            }
            if (_autoHeightRows == AutoHeight.Expand)
            {
                // In Expand mode this runs on every paint and measures only the rows currently on
                // screen.
                _bUpdateLayout = AutoHeightVisibleRows(grPaint, false) || _bUpdateLayout;
            }
            if (_bUpdateLayout)
            {
                _bUpdateLayout = false;
                UpdateLayout();
            }
            // The whole clip is filled with the normal background first, so any area past the last
            // row or column shows it.
            grPaint.FillRectangle(_brNormalBack, e.ClipRectangle);
            if (_viewSource != null)
            {
                bool bEmptySheet = _viewSource.Rows.Count == 0 && _viewSource.Columns.Count == 0;
                // The visible cell width stops at the right edge of the last column. With offset
                // -50, 400 pixels of columns and a 500-pixel cell area, it is 350.
                _rectVisibleCellArea.Width = Math.Min(_rectCellArea.Width, _intHorizontalOffset + _columnWidths.TotalWidth);
                _rectVisibleCellArea.Height = _rectCellArea.Height;
                // Header strips are only painted when the clip reaches into them.
                bool bDrawColumnHeaders = e.ClipRectangle.Top <= _intColumnHeaderHeight;
                bool bDrawRowHeaders = e.ClipRectangle.X < _intRowHeaderWidth;
                int intRowIndex = _intTopVisibleRow;
                // The top row starts _intTopRowLineOffset lines above the header's bottom edge.
                // With a 30-pixel header, offset 2 and 20-pixel lines, it starts at -10, and its
                // hidden part is later painted over by the column headers.
                int intDrawTop = _intColumnHeaderHeight + _intTopRowLineOffset * _intLineHeight * -1;
                // Rows are drawn until the next one would start below the control; the first index
                // past the last row ends the loop and fixes the visible height.
                while (intDrawTop < Height)
                {
                    if (_viewSource.Rows.IsIndexInRange(intRowIndex))
                    {
                        Row rowIndex = _viewSource.Rows[intRowIndex];
                        int intRowHeight = GetRowHeight(intRowIndex);
                        Rectangle rectDraw = new Rectangle();
                        int intDrawLeft = _intRowHeaderWidth + _intHorizontalOffset;
                        for (int intColIndex = 0; intColIndex < _viewSource.Columns.Count; intColIndex++)
                        {
                            if (_viewSource.Columns.IsIndexInRange(intColIndex))
                            {
                                Column column = _viewSource.Columns[intColIndex];
                                int intColWidth = GetColumnWidth(intColIndex);
                                rectDraw.X = intDrawLeft;
                                // Each cell box is one pixel wider and taller, so neighbouring
                                // borders share a line. After the clip test the box shrinks back
                                // for the border, then is inset by one pixel for the content.
                                rectDraw.Width = intColWidth + 1;
                                rectDraw.Y = intDrawTop;
                                rectDraw.Height = intRowHeight + 1;
                                if (rectDraw.IntersectsWith(e.ClipRectangle))
                                {
                                    rectDraw.Width--;
                                    rectDraw.Height--;
                                    // The thick border marks the current cell only when more than
                                    // one cell is selected.
                                    PaintCellBorder(grPaint, rectDraw, IsCellCurrent(intColIndex, intRowIndex) && _selCurrent.CellCount > 1);
                                    rectDraw.Offset(1, 1);
                                    rectDraw.Width--;
                                    rectDraw.Height--;
                                    PaintCell(grPaint, rectDraw, intColIndex, column, intRowIndex, rowIndex, IsCellSelected(intColIndex, intRowIndex));
                                }
                                intDrawLeft += intColWidth;
                            }
                        }
                        if (bDrawRowHeaders)
                        {
                            rectDraw.X = 0;
                            rectDraw.Width = _intRowHeaderWidth;
                            rectDraw.Y = intDrawTop;
                            rectDraw.Height = intRowHeight;
                            if (rectDraw.IntersectsWith(e.ClipRectangle))
                            {
                                PaintCellBorder(grPaint, rectDraw, false);
                                rectDraw.Offset(1, 1);
                                rectDraw.Width--;
                                rectDraw.Height--;
                                PaintRowHeader(grPaint, rectDraw, intRowIndex, _viewSource.Rows[intRowIndex], IsRowSelected(intRowIndex));
                            }
                        }
                        // Only the hovered row gets shading, across the whole control width
                        // including its row header.
                        bool bRowCellSelected = IsRowCellSelected(intRowIndex);
                        bool bRowMouseOver = _cellMouseOver.Row == intRowIndex;
                        if (bRowCellSelected || bRowMouseOver)
                        {
                            rectDraw.X = 0;
                            rectDraw.Width = Width;
                            rectDraw.Y = intDrawTop;
                            rectDraw.Height = intRowHeight;
                            if (bRowMouseOver)
                            {
                                ShadeArea(grPaint, rectDraw);
                            }
                        }
                        intDrawTop += intRowHeight;
                    }
                    else
                    {
                        // The loop ran past the last row, so the visible cell area ends at the
                        // bottom of the drawn rows; later hit tests are bounded by that height.
                        _rectVisibleCellArea.Height = intDrawTop - _intColumnHeaderHeight;
                        break;
                    }
                    intRowIndex++;
                }
                {
                    // Column headers are drawn after all rows, so they sit on top of a partly
                    // scrolled top row.
                    int intDrawLeft = _intHorizontalOffset + _intRowHeaderWidth;
                    Rectangle rectDraw = new Rectangle();
                    for (int intColIndex = 0; intColIndex < _viewSource.Columns.Count; intColIndex++)
                    {
                        if (_viewSource.Columns.IsIndexInRange(intColIndex))
                        {
                            Column column = _viewSource.Columns[intColIndex];
                            int intColWidth = GetColumnWidth(intColIndex);
                            if (bDrawColumnHeaders)
                            {
                                rectDraw.X = intDrawLeft;
                                rectDraw.Width = intColWidth;
                                rectDraw.Y = 0;
                                rectDraw.Height = _intColumnHeaderHeight;
                                if (rectDraw.IntersectsWith(e.ClipRectangle))
                                {
                                    PaintCellBorder(grPaint, rectDraw, false);
                                    rectDraw.Offset(1, 1);
                                    rectDraw.Width--;
                                    rectDraw.Height--;
                                    PaintColumnHeader(grPaint, rectDraw, intColIndex, column, IsColumnSelected(intColIndex));
                                }
                            }
                            bool bColumnCellSelected = IsColumnCellSelected(intColIndex);
                            bool bColumnMouseOver = _cellMouseOver.Column == intColIndex;
                            if (bColumnCellSelected || bColumnMouseOver)
                            {
                                // Hover shading of a column runs the full height and is clipped at
                                // the row header edge. For a 40-pixel row header and an 80-pixel
                                // column starting at 10, it covers X 40 to 90.
                                rectDraw.X = intDrawLeft < _intRowHeaderWidth ? _intRowHeaderWidth : intDrawLeft;
                                rectDraw.Width = intDrawLeft < _intRowHeaderWidth ? intColWidth - (_intRowHeaderWidth - intDrawLeft) : intColWidth;
                                rectDraw.Y = 0;
                                rectDraw.Height = Height;
                                if (bColumnMouseOver)
                                {
                                    ShadeArea(grPaint, rectDraw);
                                }
                            }
                            intDrawLeft += intColWidth;
                        }
                    }
                    // The corner above the row numbers is drawn only when both header strips are
                    // in the clip and the view has rows or columns.
                    if (bDrawRowHeaders && bDrawColumnHeaders && !bEmptySheet)
                    {
                        rectDraw.X = 0;
                        rectDraw.Width = _intRowHeaderWidth;
                        rectDraw.Y = 0;
                        rectDraw.Height = _intColumnHeaderHeight;
                        PaintCellBorder(grPaint, rectDraw, false);
                        rectDraw.Offset(1, 1);
                        rectDraw.Width--;
                        rectDraw.Height--;
                        PaintHeaderEmpty(grPaint, rectDraw, IsAllSelected());
                    }
                    // ScrollBar intersection
                    if (_sbVirtical.Visible && _sbHorizontal.Visible)
                    {
                        // Fills the square where the two scroll bars meet, which neither bar
                        // covers.
                        rectDraw.X = Width - _sbVirtical.Width - 1;
                        rectDraw.Width = _sbVirtical.Width;
                        rectDraw.Y = Height - _sbHorizontal.Height - 1;
                        rectDraw.Height = _sbHorizontal.Height;
                        grPaint.FillRectangle(_brNormalBack, rectDraw);
                    }
                }
                // Track visible area of headers
                _rectColumnHeaderArea.Width = _rectVisibleCellArea.Width;
                _rectRowHeaderArea.Height = _rectVisibleCellArea.Height;
            }
            // Border edge
            grPaint.DrawRectangle(_penCellBorder, 0, 0, ClientRectangle.Width - 1, ClientRectangle.Height - 1);
            base.OnPaint(e);
        }

        /// <summary>
        /// Masking out Shift makes Tab, the arrows and their Shift variants input keys, so the form
        /// does not use them to move focus and OnKeyDown receives them.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            bool bIsInputKey;
            switch (keyData & ~Keys.Shift)
            {
                case Keys.Tab:
                case Keys.Up:
                case Keys.Right:
                case Keys.Down:
                case Keys.Left:
                    bIsInputKey = true;
                    break;
                default:
                    bIsInputKey = base.IsInputKey(keyData);
                    break;
            }
            return bIsInputKey;
        }

        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
        }

        /// <summary>
        /// Leaving the control commits and closes any open editor.
        /// </summary>
        protected override void OnLeave(EventArgs e)
        {
            Editor_Close(true);
            base.OnLeave(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (_viewSource == null)
            {
                return;
            }
            // Every key goes to the shared navigation handler, which ignores keys it does not map.
            Keyboard_ProcessControlKey(e.KeyData, false);
            base.OnKeyDown(e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
        }

        /// <summary>
        /// A printable character typed while no editor is open starts editing the current cell. A
        /// text editor receives the character as its initial text; for other editors the character
        /// is passed to the editor's handle through ControlHelper.SendKeyChar. _bDirectEdit then
        /// lets Return commit and move on.
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            if (_viewSource == null)
            {
                return;
            }
            if (!char.IsControl(e.KeyChar)
                && !Editor_IsShowing())
            {
                if (Editor_Open(_cellSelCurrent, true))
                {
                    EditorText etText = _controlEditor as EditorText;
                    if (etText != null)
                    {
                        etText.Text = e.KeyChar.ToString();
                        etText.PrepareForEdit(false);
                    }
                    else
                    {
                        WelmeLio.Windows.API.Helper.ControlHelper.SendKeyChar(_controlEditor.Handle, e.KeyChar, false);
                    }
                    _bDirectEdit = true;
                }
            }
            base.OnKeyPress(e);
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            if (_viewSource == null)
            {
                return;
            }
            // Refreshes the hover cell and the cursor for the entry point, since no move event has
            // arrived yet.
            Point pntMouse = PointToClient(MousePosition);
            UpdateMousePosition(pntMouse);
            UpdateMouseShape(_htiLastPosition);
            base.OnMouseEnter(e);
        }

        /// <summary>
        /// Refreshes the hit test at the pointer and takes focus. If an editor was open, the click
        /// only commits and closes it, so that click never changes the selection.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (_viewSource == null)
            {
                return;
            }
            // This check uses the region stored by the last move, before the refresh below.
            if (_htiLastPosition.GridRegion == GridRegion.None)
            {
                return;
            }
            Point pntMouse = PointToClient(MousePosition);
            UpdateMousePosition(pntMouse);
            Focus();
            if (Editor_Close(true))
            {
                return;
            }
            _cellLastHit = _cellMouseOver;
            // A right click keeps the existing selection when the pointer is inside it. Outside
            // it, the clicked cell or row becomes the new single selection.
            if (e.Button == MouseButtons.Right)
            {
                bool bSetCurrent = false;
                if (_cellMouseOver.IsFullRow)
                {
                    bSetCurrent = !_selCurrent.ContainsRow(_cellMouseOver.Row)
                          || !_selCurrent.IsRows();
                }
                // For a cell target this test replaces the row test above.
                if (_cellMouseOver.IsCell)
                {
                    bSetCurrent = !_selCurrent.Bounds.Contains(_cellMouseOver);
                }
                if (bSetCurrent)
                {
                    SetCurrentCell(_cellMouseOver, true, false);
                }
            }
            _dragAction = DragAction.None;
            if (e.Button == MouseButtons.Left)
            {
                switch (_htiLastPosition.GridRegion)
                {
                    // A resize starts from the column's left edge. UpdateHitTestForResize switches
                    // to the previous column when the grab lands within 5 pixels of the left edge.
                    case GridRegion.ColumnHeaderSize:
                        UpdateHitTestForResize(pntMouse, ref _htiLastPosition);
                        _cellLastHit = _htiLastPosition.Cell;
                        _intDragMarker = _htiLastPosition.Area.Left;
                        _dragAction = DragAction.ColumnHeaderSize;
                        break;
                    case GridRegion.RowHeaderSize:
                        UpdateHitTestForResize(pntMouse, ref _htiLastPosition);
                        // The row is made current because the row drag in OnMouseMove and the
                        // double-click auto-size both act on the current row.
                        SetCurrentCell(_htiLastPosition.Cell, true, false);
                        _intDragMarker = _htiLastPosition.Area.Top;
                        _dragAction = DragAction.RowHeaderSize;
                        break;
                    case GridRegion.HeaderEmpty:
                        // The corner header toggles select-all.
                        SetCurrentCellToAll(true, false);
                        break;
                    default:
                        // A Shift click extends the selection from the existing anchor; a plain
                        // click moves the anchor too.
                        SetCurrentCell(_cellMouseOver, (ModifierKeys & Keys.Shift) == 0, false);
                        _dragAction = DragAction.Select;
                        break;
                }
                if (_dragAction != DragAction.None)
                {
                    // Capture keeps move events arriving while the pointer is outside the control,
                    // and the timer auto-scrolls a selection drag.
                    Capture = true;
                    _timScollTimer.Enabled = true;
                }
            }
            base.OnMouseDown(e);
        }

        /// <summary>
        /// Shows the full formatted value in a tooltip for 1 second when the text, measured with
        /// the column's wrap setting, is wider or taller than its cell, or when the cell is partly
        /// outside the cell area. The tooltip sits just below the cell's left edge.
        /// </summary>
        protected override void OnMouseHover(EventArgs e)
        {
            if (_viewSource == null)
            {
                return;
            }
            if (_htiLastPosition.GridRegion == GridRegion.Cell)
            {
                if (!_htiLastPosition.Cell.IsCell)
                {
                    return;
                }
                if (!_viewSource.Columns.IsIndexInRange(_htiLastPosition.Cell.Column))
                {
                    return;
                }
                if (!_viewSource.Rows.IsIndexInRange(_htiLastPosition.Cell.Row))
                {
                    return;
                }
                Column colCheck = _viewSource.Columns[_htiLastPosition.Cell.Column];
                object obValue = _viewSource.Rows[_htiLastPosition.Cell.Row][colCheck];
                if (obValue != null)
                {
                    string strValue = colCheck.FormatValueForDisplay(obValue);
                    if (!string.IsNullOrEmpty(strValue))
                    {
                        SizeF szfCheck;
                        using (Graphics grCheck = CreateGraphics())
                        {
                            szfCheck = MeasureStringSize(grCheck, strValue, null, colCheck.AllowWrap ?? true);
                        }
                        Rectangle rectCell = GetCellRectangle(_htiLastPosition.Cell);
                        if (szfCheck.Width >= rectCell.Width
                            || szfCheck.Height > rectCell.Height
                            || !_rectCellArea.Contains(rectCell))
                        {
                            // The tooltip text can carry a conversion message and is capped at 250
                            // characters by MakeToolTipText.
                            string strPopup = MakeToolTipText(colCheck, obValue, strValue);
                            Point pntTip = new Point();
                            pntTip.X = _htiLastPosition.Area.X;
                            pntTip.Y = _htiLastPosition.Area.Bottom;
                            _toolTip.Show(strPopup, this, pntTip, 1000);
                        }
                    }
                }
            }
            base.OnMouseHover(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (_viewSource == null)
            {
                return;
            }
            Point pntMouse = PointToClient(MousePosition);
            UpdateMousePosition(pntMouse);
            if (Capture)
            {
                switch (_dragAction)
                {
                    case DragAction.ColumnHeaderSize:
                        // The width is the distance from the column's left edge to the pointer, at
                        // least 20 pixels: an edge at 200 and a pointer at 290 give 90.
                        int intWidth = pntMouse.X - _intDragMarker;
                        intWidth = Math.Max(20, intWidth);
                        if (_columnWidths.UpdateColumn(_cellLastHit.Column, intWidth))
                        {
                            _bUpdateLayout = true;
                            Invalidate();
                        }
                        // Keeps the hover highlight on the column being resized.
                        _cellMouseOver.Column = _cellLastHit.Column;
                        break;
                    case DragAction.RowHeaderSize:
                        // Row height snaps to whole lines, at least 1. With the row top at 100,
                        // the pointer at 165 and 20-pixel lines, the row gets 3 lines.
                        int intLines = (pntMouse.Y - _intDragMarker) / _intLineHeight;
                        intLines = Math.Max(1, intLines);
                        Row rowThis = _viewSource.Rows[_cellSelCurrent.Row];
                        if (_rowHeights.UpdateRow(rowThis, intLines))
                        {
                            _bUpdateLayout = true;
                            Invalidate();
                        }
                        _cellMouseOver.Row = _cellSelCurrent.Row;
                        break;
                    case DragAction.Select:
                        Cell cellDrag = Cell.Empty;
                        Rectangle rectDrag = Rectangle.Empty;
                        // A drag selection converts the pointer to a cell and moves only the
                        // current end, keeping the anchor.
                        PointToCell(pntMouse, ref cellDrag, ref rectDrag);
                        SetCurrentCell(cellDrag, false, false);
                        break;
                }
            }
            else
            {
                // Without capture, only the cursor shape follows the region under the pointer.
                UpdateMouseShape(_htiLastPosition);
            }
            base.OnMouseMove(e);
        }

        /// <summary>
        /// Ends any captured drag, stops auto-scrolling and clears the drag state.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (_viewSource == null)
            {
                return;
            }
            if (Capture)
            {
                switch (_dragAction)
                {
                    case DragAction.ColumnHeaderSize:
                        break;
                    case DragAction.RowHeaderSize:
                        break;
                    case DragAction.Select:
                        break;
                }
                _timScollTimer.Enabled = false;
                Capture = false;
                _intDragMarker = -1;
                _dragAction = DragAction.None;
            }
            base.OnMouseUp(e);
        }

        /// <summary>
        /// Raises the public click events using the region from the last hit test.
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
            if (_viewSource == null)
            {
                return;
            }
            switch (_htiLastPosition.GridRegion)
            {
                case GridRegion.Cell:
                    OnCellClicked(_htiLastPosition.Cell.Column, _htiLastPosition.Cell.Row);
                    break;
                case GridRegion.ColumnHeader:
                    OnColumnHeaderClicked(_htiLastPosition.Cell.Column, ModifierKeys);
                    break;
                case GridRegion.RowHeader:
                    OnRowHeaderClicked(_htiLastPosition.Cell.Row);
                    break;
            }
            base.OnClick(e);
        }

        /// <summary>
        /// Built-in actions run first, then the matching public double-click event. A single-cell
        /// selection opens its editor, a header edge auto-sizes its column or the current row, and
        /// a column header can change the view's sort.
        /// </summary>
        protected override void OnDoubleClick(EventArgs e)
        {
            if (_viewSource == null)
            {
                return;
            }
            Column colThis;
            switch (_htiLastPosition.GridRegion)
            {
                case GridRegion.Cell:
                    // This only applies when current and anchor are the same cell, so
                    // double-clicking inside a larger selection opens no editor.
                    if (_cellSelCurrent == _cellSelTrailing)
                    {
                        Editor_Open(_cellSelCurrent, true);
                        Invalidate();
                    }
                    break;
                case GridRegion.ColumnHeader:
                    if (_bInternalSort)
                    {
                        colThis = _viewSource.Columns[_cellSelCurrent.Column];
                        // Shift applies the += form to the view's sort, otherwise the %= form;
                        // both operators come from the view's sort type.
                        if (ModifierKeys == Keys.Shift)
                        {
                            _viewSource.Rows.Sort += colThis;
                        }
                        else
                        {
                            _viewSource.Rows.Sort %= colThis;
                        }
                    }
                    break;
                case GridRegion.ColumnHeaderSize:
                    // The column is the one at the resize edge found by the last hit test.
                    colThis = _viewSource.Columns[_htiLastPosition.Cell.Column];
                    if (AutoWidthSinlgeColumn(colThis))
                    {
                        _bUpdateLayout = true;
                        Invalidate();
                    }
                    break;
                case GridRegion.RowHeaderSize:
                    Row rowThis = _viewSource.Rows[_cellSelCurrent.Row];
                    if (AutoHeightSinlgeRow(rowThis))
                    {
                        _bUpdateLayout = true;
                        Invalidate();
                    }
                    break;
            }
            switch (_htiLastPosition.GridRegion)
            {
                case GridRegion.Cell:
                    OnCellDoubleClicked(_htiLastPosition.Cell.Column, _htiLastPosition.Cell.Row);
                    break;
                case GridRegion.ColumnHeader:
                    OnColumnHeaderDoubleClicked(_htiLastPosition.Cell.Column, ModifierKeys);
                    break;
                case GridRegion.RowHeader:
                    OnRowHeaderDoubleClicked(_htiLastPosition.Cell.Row);
                    break;
            }
            base.OnDoubleClick(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            if (_viewSource == null)
            {
                return;
            }
            Point pntMouse = PointToClient(MousePosition);
            // Leaving the control clears the hover cell and its shading, unless the pointer is
            // still reported inside the cell area.
            if (!_rectCellArea.Contains(pntMouse) && _cellMouseOver != Cell.Empty)
            {
                _cellMouseOver.Reset();
                Invalidate();
            }
            base.OnMouseLeave(e);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            if (_viewSource == null)
            {
                return;
            }
            // The wheel delta is divided by the line height and negated, so a 120 notch with
            // 20-pixel lines scrolls up 6 lines.
            int intDelta = e.Delta / _intLineHeight * -1;
            SetScrollLineOffset(_intVirticalOffset + intDelta, true);
            base.OnMouseWheel(e);
        }

        /// <summary>
        /// A new font changes the line height and the digit widths, so the next paint recomputes
        /// both the row header width and all resources.
        /// </summary>
        protected override void OnFontChanged(EventArgs e)
        {
            _intRowHeaderDigits = -1;
            _bUpdateResources = true;
            base.OnFontChanged(e);
        }

        protected override void OnForeColorChanged(EventArgs e)
        {
            _bUpdateResources = true;
            base.OnForeColorChanged(e);
        }

        protected override void OnBackColorChanged(EventArgs e)
        {
            _bUpdateResources = true;
            base.OnBackColorChanged(e);
        }

        protected override void OnSystemColorsChanged(EventArgs e)
        {
            _bUpdateResources = true;
            base.OnSystemColorsChanged(e);
        }
        #endregion
        #region ScrollBar event handler
        
        private void _sbVirtical_Scroll(object sender, ScrollEventArgs e)
        {
            // The scroll bar works in lines, the same unit as _intVirticalOffset.
            SetScrollLineOffset(e.NewValue, true);
        }
        
        private void _sbHorizontal_Scroll(object sender, ScrollEventArgs e)
        {
            // Horizontal bar values are positive pixels; the grid's offset is their negation.
            SetScrollHorizontalOffset(e.NewValue * -1);
        }
        
        /// <summary>
        /// Every 50 ms during a selection drag, a pointer outside the cell area scrolls the grid by
        /// its distance past the edge, in pixels sideways and in lines (rounded up) vertically,
        /// then extends the selection to the cell under the pointer. With 20-pixel lines, a pointer
        /// 30 pixels below the area scrolls down 2 lines, and 30 pixels to the right scrolls 30
        /// pixels right.
        /// </summary>
        private void _timScollTimer_Tick(object sender, EventArgs e)
        {
            if (_dragAction != DragAction.Select)
            {
                return;
            }
            Point pntMouse = PointToClient(MousePosition);
            if (!_rectCellArea.Contains(pntMouse))
            {
                int xTravel = 0;
                int yTravel = 0;
                xTravel = pntMouse.X < _rectCellArea.Left ? pntMouse.X - _rectCellArea.Left : xTravel;
                xTravel = pntMouse.X > _rectCellArea.Right ? pntMouse.X - _rectCellArea.Right : xTravel;
                yTravel = pntMouse.Y < _rectCellArea.Top ? pntMouse.Y - _rectCellArea.Top : yTravel;
                yTravel = pntMouse.Y > _rectCellArea.Bottom ? pntMouse.Y - _rectCellArea.Bottom : yTravel;
                if (xTravel != 0 || yTravel != 0)
                {
                    Cell cellDrag = Cell.Empty;
                    Rectangle rectDrag = Rectangle.Empty;
                    // Whole-row selections do not scroll sideways, and whole-column selections do
                    // not scroll vertically.
                    if (xTravel != 0 && !_cellSelTrailing.IsFullRow)
                    {
                        SetScrollHorizontalOffset(_intHorizontalOffset + (xTravel * -1));
                    }
                    if (yTravel != 0 && !_cellSelTrailing.IsFullColumn)
                    {
                        SetScrollLineOffset(_intVirticalOffset + (int)Math.Ceiling(yTravel / (float)_intLineHeight), true);
                    }
                    PointToCell(pntMouse, ref cellDrag, ref rectDrag);
                    SetCurrentCell(cellDrag, false, false);
                }
            }
        }
        #endregion
        #region Paint
        
        protected virtual void PaintCellBorder(
                    Graphics grPaint
                    , Rectangle rectBounds
                    , bool bCurrent)
        {
            // The thick pen marks the current cell inside a multi-cell selection; every other
            // border uses the normal pen.
            grPaint.DrawRectangle(
                bCurrent ? _penCellBorderThick : _penCellBorder
                , rectBounds);
        }
        
        protected virtual void PaintHeaderEmpty(
            Graphics grPaint
            , Rectangle rectBounds
            , bool bSelected)
        {
            Brush brBack;
            if (bSelected)
            {
                brBack = _brHeaderBackFlat;
            }
            else
            {
                brBack = _brHeaderBackFlat;
            }
            grPaint.FillRectangle(brBack, rectBounds);
        }
        
        /// <summary>
        /// Fills the header background chosen by the selection scope, draws the sort arrow if the
        /// column is sorted, then draws the column name on one line with an ellipsis, aligned like
        /// the column's cells.
        /// </summary>
        protected virtual void PaintColumnHeader(
                    Graphics grPaint
                    , Rectangle rectBounds
                    , int intColIndex
                    , Column column
                    , SelectionScope selectionScope)
        {
            Color colForeColor;
            Brush brBack;
            switch (selectionScope)
            {
                case SelectionScope.Full:
                    brBack = _brHighLightBack;
                    colForeColor = _colHightlightText;
                    break;
                case SelectionScope.Cell:
                    brBack = _brHeaderBackColumnSel;
                    colForeColor = _colHightlightText;
                    break;
                default:
                case SelectionScope.None:
                    brBack = _brHeaderBackColumn;
                    colForeColor = _colHeaderColText;
                    break;
            }
            grPaint.FillRectangle(brBack, rectBounds);
            // When the view's ViewColumns.SourceDifferent is set, every header gets extra vertical
            // lines at both sides.
            if (_viewSource.ViewColumns.SourceDifferent)
            {
                grPaint.DrawLine(_penCellBorder, rectBounds.Left, rectBounds.Top, rectBounds.Left, rectBounds.Bottom);
                grPaint.DrawLine(_penCellBorder, rectBounds.Right - 1, rectBounds.Top, rectBounds.Right - 1, rectBounds.Bottom);
            }
            RowSort.Property spValue = _viewSource.Rows.Sort[column];
            if (spValue != null)
            {
                // A sorted column draws its arrow at the right, and the text area gives up the
                // width that PaintColumnSort reports.
                rectBounds.Width -= PaintColumnSort(grPaint, rectBounds, intColIndex, column, spValue.Direction == RowSort.Direction.Ascending);
            }
            // Text is centred vertically within one line: a 29-pixel box with 20-pixel lines moves
            // the text down 4 pixels.
            rectBounds.Y += (rectBounds.Height - _intLineHeight) / 2;
            rectBounds.Height = _intLineHeight;
            rectBounds.X += 1;
            rectBounds.Width -= 2;
            TextRenderer.DrawText(
                grPaint
                , column.Name
                , Font
                , rectBounds
                , colForeColor
                , Color.Transparent
                , AdjustOutputFormat(column, false)
                  | TextFormatFlags.ExpandTabs
                  | TextFormatFlags.EndEllipsis
                  | TextFormatFlags.NoPrefix
                  | TextFormatFlags.NoPadding);
        }
        
        /// <summary>
        /// The triangle's side is the box height divided by 2.5, and it is inset from the right by
        /// half a side. The method returns side plus half a side, the width it took: a 29-pixel box
        /// gives side 11 and returns 16. The point of the triangle faces up for ascending order.
        /// </summary>
        protected virtual int PaintColumnSort(
            Graphics grPaint
        , Rectangle rectBounds
        , int intColIndex
        , Column column
        , bool bUp)
        {
            int intSideSize = (int)(rectBounds.Height / 2.5f);
            Rectangle rectImage = new Rectangle(rectBounds.Right - intSideSize - intSideSize / 2, rectBounds.Top + (rectBounds.Height - intSideSize) / 2, intSideSize, intSideSize);
            Point[] pntrPoints;
            if (bUp)
            {
                pntrPoints = new [] {
                    new Point(rectImage.Left + rectImage.Width / 2, rectImage.Top),
                    new Point(rectImage.Right, rectImage.Bottom),
                    new Point(rectImage.Left, rectImage.Bottom)
                };
            }
            else
            {
                pntrPoints = new[] {
                    new Point(rectImage.Left + rectImage.Width / 2, rectImage.Bottom),
                    new Point(rectImage.Right, rectImage.Top),
                    new Point(rectImage.Left, rectImage.Top)
                };
            }
            grPaint.FillPolygon(_brHeaderColText, pntrPoints);
            return intSideSize + intSideSize / 2;
        }
        
        /// <summary>
        /// Row numbers are 1-based and zero-padded to the digit count, so with 1,234 rows the row
        /// at index 6 reads 0007.
        /// </summary>
        protected virtual void PaintRowHeader(
            Graphics grPaint
            , Rectangle rectBounds
            , int intRowIndex
            , Row row
            , SelectionScope selectionScope)
        {
            Color colForeColor;
            Brush brBack;
            switch (selectionScope)
            {
                case SelectionScope.Full:
                    brBack = _brHighLightBack;
                    colForeColor = _colHightlightText;
                    break;
                case SelectionScope.Cell:
                    brBack = _brHeaderBackRowSel;
                    colForeColor = _colHightlightText;
                    break;
                default:
                case SelectionScope.None:
                    brBack = _brHeaderBackRow;
                    colForeColor = _colHeaderRowText;
                    break;
            }
            grPaint.FillRectangle(brBack, rectBounds);
            if (_bShowLineNumbers)
            {
                string strValue = string.Format(_strLineNumFormat, intRowIndex + 1);
                rectBounds.Y += (rectBounds.Height - _intLineHeight) / 2;
                rectBounds.Height = _intLineHeight;
                TextRenderer.DrawText(
                    grPaint
                    , strValue
                    , Font
                    , rectBounds
                    , colForeColor
                    , Color.Transparent
                    , TextFormatFlags.EndEllipsis
                    | TextFormatFlags.ExpandTabs
                    | TextFormatFlags.HorizontalCenter
                    | TextFormatFlags.NoPrefix
                    | TextFormatFlags.NoPadding);
            }
        }
        
        /// <summary>
        /// Paints one cell's content: background from selection state and row parity, an optional
        /// preview highlight, then either a check box or the formatted text, plus an information
        /// icon for truncated text and a warning icon for a value of the wrong type.
        /// </summary>
        protected virtual void PaintCell(
            Graphics grPaint
            , Rectangle rectBounds
            , int intColumnIndex
            , Column column
            , int intRowIndex
            , Row row
            , bool bSelected)
        {
            Color colForeColor;
            Brush brBack;
            string strValue = string.Empty;
            object obValue = row[column];
            bool bIsReadOnly = false;
            bool bIsMultiLine = false;
            bool bShouldDisplayText = true;
            bool bHighlight = false;
            strValue = column.FormatValueForDisplay(obValue);
            // Overlong text skips the preview delegate and the line-break scan; it is later
            // truncated and flagged with an icon.
            bool bCoerced = strValue.Length > MAX_STRING_SIZE;
            bIsReadOnly = column.ReadOnly ?? false;
            if (!bCoerced)
            {
                if (_delegatePreviewAdjustment != null)
                {
                    _cellPreviewAdjustment.SetState(strValue, new Cell(intColumnIndex, intRowIndex), column, row, bSelected);
                    // The delegate returns whether to highlight. Its replacement text is used only
                    // for editable cells; read-only cells keep their text but still get the
                    // highlight.
                    bHighlight = _delegatePreviewAdjustment(this, _cellPreviewAdjustment);
                    if (!bIsReadOnly && bHighlight)
                    {
                        strValue = _cellPreviewAdjustment.UpdatedText;
                    }
                }
                bIsMultiLine = strValue.IndexOfAny(NEW_LINE_CHARS) != -1;
            }
            if (bIsReadOnly)
            {
                colForeColor = bIsMultiLine ? _colReadOnlyMLText : _colReadOnlyText;
            }
            else
            {
                colForeColor = bIsMultiLine ? _colNormalMLText : _colNormalText;
            }
            // Even row indices use the base background and odd ones the alternate color, for
            // selected and normal cells alike.
            if (bSelected)
            {
                if ((intRowIndex % 2) == 0)
                {
                    brBack = _brHighLightBack;
                }
                else
                {
                    brBack = _brHighLightBackAlt;
                }
            }
            else
            {
                if ((intRowIndex % 2) == 0)
                {
                    brBack = _brNormalBack;
                }
                else
                {
                    brBack = _brNormalBackAlt;
                }
            }
            grPaint.FillRectangle(brBack, rectBounds);
            if (bHighlight)
            {
                grPaint.FillRectangle(_brPreviewHightlighBack, rectBounds);
            }
            object obCheckValue;
            // A value the column shows as a tick draws a flat check box one line square, placed by
            // the column's alignment, instead of text. The typed value is cast to bool, so
            // GetTypedValue must return a bool whenever ShouldDisplayTick accepts the value.
            if (column.ShouldDisplayTick(obValue))
            {
                obCheckValue = column.GetTypedValue(obValue);
                if (obCheckValue != null)
                {
                    if (column.Alignment != null)
                    {
                        switch (column.Alignment.Value)
                        {
                            case Column.HAlignment.Left:
                                rectBounds.X += 1;
                                break;
                            case Column.HAlignment.Center:
                                // Center alignment shifts by (width - line height - 1) / 2: a
                                // 100-pixel cell with 20-pixel lines shifts by 39.
                                rectBounds.X += (rectBounds.Width - _intLineHeight - 1) / 2;
                                break;
                            case Column.HAlignment.Right:
                                rectBounds.X += rectBounds.Width - _intLineHeight - 1;
                                break;
                        }
                    }
                    rectBounds.Height = _intLineHeight - 1;
                    rectBounds.Width = _intLineHeight - 1;
                    if ((bool)obCheckValue)
                    {
                        ControlPaint.DrawCheckBox(grPaint, rectBounds, ButtonState.Checked | ButtonState.Flat);
                    }
                    else
                    {
                        ControlPaint.DrawCheckBox(grPaint, rectBounds, ButtonState.Flat);
                    }
                    bShouldDisplayText = false;
                }
            }
            if (bShouldDisplayText)
            {
                // The text box is inset one pixel on the left and right, and moved up one pixel
                // while growing one pixel taller.
                rectBounds.X += 1;
                rectBounds.Width -= 2;
                rectBounds.Y -= 1;
                rectBounds.Height += 1;
                if (bCoerced)
                {
                    strValue = strValue.Substring(0, MAX_STRING_SIZE);
                }
                // Word wrapping is requested only when the box is taller than one line and the
                // column allows wrapping.
                TextRenderer.DrawText(
                    grPaint
                    , strValue
                    , Font
                    , rectBounds
                    , colForeColor
                    , Color.Transparent
                    , AdjustOutputFormat(column, rectBounds.Height > _intLineHeight)
                       | TextFormatFlags.ExpandTabs
                       | TextFormatFlags.EndEllipsis
                       | TextFormatFlags.NoPrefix
                       | TextFormatFlags.NoPadding);
                if (bCoerced)
                {
                    // The information icon sits in the top-right corner, three pixels smaller than
                    // the line height.
                    Rectangle rectImage = new Rectangle(rectBounds.X + 1, rectBounds.Y + 1, _intLineHeight - 3, _intLineHeight - 3);
                    rectImage.X += rectBounds.Width - _intLineHeight - 4;
                    grPaint.DrawImage(Resources.information, rectImage);
                }
            }
            // A value that does not fit the column type gets a warning icon, at the right for
            // left-aligned columns and at the left otherwise.
            if (!column.IsCorrectType(obValue))
            {
                Rectangle rectImage = new Rectangle(rectBounds.X + 1, rectBounds.Y + 1, _intLineHeight - 3, _intLineHeight - 3);
                if (column.Alignment == Column.HAlignment.Left)
                {
                    rectImage.X += rectBounds.Width - _intLineHeight - 4;
                }
                grPaint.DrawImage(Resources.sign_warning, rectImage);
            }
        }
        
        protected virtual void ShadeArea(Graphics grPaint, Rectangle rectBounds)
        {
            grPaint.FillRectangle(_brShadeLight, rectBounds);
        }

        /// <summary>
        /// Left or unset alignment keeps the default left flags. AllowWrap of null counts as true,
        /// so only an explicit false turns word breaking off.
        /// </summary>
        private TextFormatFlags AdjustOutputFormat(Column column, bool bWorkBreak)
        {
            TextFormatFlags tffReturn = TextFormatFlags.Default;
            if (column != null)
            {
                if (column.Alignment != null)
                {
                    switch (column.Alignment.Value)
                    {
                        case Column.HAlignment.Center:
                            tffReturn = TextFormatFlags.HorizontalCenter;
                            break;
                        case Column.HAlignment.Right:
                            tffReturn = TextFormatFlags.Right;
                            break;
                    }
                }
                if (!(column.AllowWrap ?? true))
                {
                    bWorkBreak = false;
                }
            }
            if (bWorkBreak)
            {
                tffReturn |= TextFormatFlags.WordBreak;
            }
            return tffReturn;
        }

        /// <summary>
        /// Hit-tests the point into _htiLastPosition. When the hovered cell changes, it repaints
        /// for the hover shading and calls ResetMouseEventArgs so MouseHover can fire again for the
        /// new cell. Returns whether the hovered cell changed.
        /// </summary>
        private bool UpdateMousePosition(Point pntMouse)
        {
            UpdateHitTest(pntMouse, ref _htiLastPosition);
            if (_cellMouseOver != _htiLastPosition.Cell)
            {
                _cellMouseOver = _htiLastPosition.Cell;
                Invalidate();
                base.ResetMouseEventArgs();
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Moves the current end of the selection. With bSetTrailing, the anchor follows and the
        /// selection becomes a single cell. Without it, the anchor stays, MacthDisposition is
        /// called on the new cell with the anchor, and the selection helper recomputes the span. An
        /// unchanged cell returns false and raises nothing.
        /// </summary>
        private bool SetCurrentCell(Cell cellNew, bool bSetTrailing, bool bEnsureVisible)
        {
            if (_cellSelCurrent != cellNew)
            {
                _cellSelCurrent = cellNew;
                if (bSetTrailing)
                {
                    _cellSelTrailing = _cellSelCurrent;
                }
                else
                {
                    _cellSelCurrent.MacthDisposition(_cellSelTrailing);
                }
                _selCurrent.Refresh();
                if (bEnsureVisible)
                {
                    _EnsureCellVisible(_cellSelCurrent);
                }
                OnSelectionChanged();
                Invalidate();
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Compares the request with the rectangle from anchor to current. If it differs, the
        /// anchor becomes the top-left corner and current the bottom-right corner, so a later
        /// keyboard extension grows from the bottom-right.
        /// </summary>
        private bool SetCurrentSelection(CellRect crSelect)
        {
            CellRect crTrailingCurrent = new CellRect(_cellSelTrailing, _cellSelCurrent);
            if (crSelect != crTrailingCurrent)
            {
                _cellSelTrailing.Row = crSelect.TopRow;
                _cellSelTrailing.Column = crSelect.LeftColumn;
                _cellSelCurrent.Row = crSelect.BottomRow;
                _cellSelCurrent.Column = crSelect.RightColumn;
                _selCurrent.Refresh();
                OnSelectionChanged();
                Invalidate();
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// With bToggle, the request flips the present state, as the corner header does: a
        /// select-all becomes empty, and anything else becomes a select-all.
        /// </summary>
        private void SetCurrentCellToAll(bool bToggle, bool bSet)
        {
            if (bToggle)
            {
                bSet = !_cellSelCurrent.IsAll;
            }
            Cell cellNew = bSet ? Cell.All : Cell.Empty;
            if (_cellSelCurrent != cellNew)
            {
                _cellSelCurrent = cellNew;
                _cellSelTrailing = _cellSelCurrent;
                _selCurrent.Refresh();
                OnSelectionChanged();
                Invalidate();
            }
        }
        
        /// <summary>
        /// Scrolls sideways just enough to show the column; invalid indices do nothing.
        /// </summary>
        private void _EnsureColumnVisible(Cell cellPosition)
        {
            if (ValidColumnIndex(cellPosition.Column))
            {
                int intOffset = GetCellScreenColumnOffset(cellPosition);
                SetScrollHorizontalOffset(_intHorizontalOffset + intOffset);
            }
        }
        
        /// <summary>
        /// Re-indexes first, so the line arithmetic starts from a correct top row.
        /// </summary>
        private void _EnsureRowVisible(Cell cellPosition)
        {
            CheckReIndexTopRow();
            if (ValidRowIndex(cellPosition.Row))
            {
                int intOffset = GetCellScreenRowOffset(cellPosition);
                SetScrollLineOffset(_intVirticalOffset + intOffset, true);
            }
        }
        
        /// <summary>
        /// Scrolls on both axes when either index is in range.
        /// </summary>
        private void _EnsureCellVisible(Cell cellPosition)
        {
            if (ValidColumnIndex(cellPosition.Column)
                || ValidRowIndex(cellPosition.Row))
            {
                int intColOffset = GetCellScreenColumnOffset(cellPosition);
                int intRowOffset = GetCellScreenRowOffset(cellPosition);
                SetScrollHorizontalOffset(_intHorizontalOffset + intColOffset);
                SetScrollLineOffset(_intVirticalOffset + intRowOffset, true);
            }
        }
        
        /// <summary>
        /// Appends a conversion message when the value does not fit the column type, then cuts the
        /// whole text to 250 characters.
        /// </summary>
        private string MakeToolTipText(Column column, object objValue, string strValue)
        {
            StringBuilder sbPopup = new StringBuilder();
            sbPopup.Append(strValue);
            if (!column.IsCorrectType(objValue))
            {
                sbPopup.AppendLine();
                sbPopup.Append("Conversion error: '");
                sbPopup.Append(objValue.ToString());
                sbPopup.Append("' is not a valid ");
                sbPopup.Append(column.ColumnType.ToString());
            }
            if (sbPopup.Length > 250)
            {
                sbPopup.Length = 250;
            }
            return sbPopup.ToString();
        }

        /// <summary>
        /// Splits the client area into the corner, the two header strips and the cell area, then
        /// decides the scroll bars in two passes, because showing one bar shrinks the cell area and
        /// can make the other bar necessary. For example, 390 pixels of columns fit a 400-pixel
        /// cell area, but if a 17-pixel vertical bar is needed the area drops to 382 and a
        /// horizontal bar appears too.
        /// </summary>
        private void UpdateLayout()
        {
            SuspendLayout();
            _rectHeaderEmptyArea.X = 0;
            _rectHeaderEmptyArea.Y = 0;
            _rectHeaderEmptyArea.Width = _intRowHeaderWidth;
            _rectHeaderEmptyArea.Height = _intColumnHeaderHeight;
            _rectRowHeaderArea.X = 0;
            _rectRowHeaderArea.Y = _intColumnHeaderHeight;
            _rectRowHeaderArea.Width = _intRowHeaderWidth;
            _rectRowHeaderArea.Height = Height - _intColumnHeaderHeight;
            _rectColumnHeaderArea.X = _intRowHeaderWidth;
            _rectColumnHeaderArea.Y = 0;
            _rectColumnHeaderArea.Width = Width - _intRowHeaderWidth;
            _rectColumnHeaderArea.Height = _intColumnHeaderHeight;
            _rectCellArea.X = _intRowHeaderWidth;
            _rectCellArea.Y = _intColumnHeaderHeight;
            _rectCellArea.Width = Width - _intRowHeaderWidth;
            _rectCellArea.Height = Height - _intColumnHeaderHeight;
            _rectVisibleCellArea = _rectCellArea;
            bool bNeedVScrollBar = false;
            bool bNeedHScrollBar = false;
            if (_viewSource != null)
            {
                if (_viewSource.Columns.Count > 0)
                {
                    bNeedHScrollBar = _columnWidths.TotalWidth > _rectCellArea.Width;
                }
                if (_viewSource.Rows.Count > 0)
                {
                    bNeedVScrollBar = GetTotalHeight() > _rectCellArea.Height;
                }
                if (bNeedVScrollBar)
                {
                    _rectColumnHeaderArea.Width -= _sbVirtical.Height + 1;
                    _rectCellArea.Width -= _sbVirtical.Width + 1;
                }
                if (bNeedHScrollBar)
                {
                    _rectRowHeaderArea.Height -= _sbHorizontal.Height + 1;
                    _rectCellArea.Height -= _sbHorizontal.Height + 1;
                }
                if (_viewSource.Columns.Count > 0)
                {
                    bNeedHScrollBar = _columnWidths.TotalWidth > _rectCellArea.Width;
                }
                if (_viewSource.Rows.Count > 0)
                {
                    bNeedVScrollBar = GetTotalHeight() > _rectCellArea.Height;
                }
            }
            // Only whole lines count: a 310-pixel area with 20-pixel lines holds 15.
            _intNumberVisibleLines = _rectCellArea.Height / _intLineHeight;
            if (bNeedVScrollBar)
            {
                Rectangle rectSize = new Rectangle();
                rectSize.X = Width - _sbVirtical.Width - 1;
                rectSize.Width = _sbVirtical.Width;
                rectSize.Y = 1;
                rectSize.Height = Height - (bNeedHScrollBar ? _sbHorizontal.Height : 0) - 2;
                _sbVirtical.Location = rectSize.Location;
                _sbVirtical.Size = rectSize.Size;
                _sbVirtical.Minimum = 0;
                // The vertical bar runs from 0 to the total line count, with a page of the visible
                // lines, in the same units as _intVirticalOffset.
                _sbVirtical.Maximum = _rowHeights.TotalLines;
                _sbVirtical.SmallChange = 1;
                _sbVirtical.LargeChange = Math.Max(0, _intNumberVisibleLines);
                _sbVirtical.Enabled = true;
                _sbVirtical.RightToLeft = RightToLeft;
                _sbVirtical.Visible = true;
            }
            else
            {
                _sbVirtical.Visible = false;
            }
            if (bNeedHScrollBar)
            {
                int intStopDifference = _columnWidths.TotalWidth - _rectCellArea.Width;
                Rectangle rectSize = new Rectangle();
                rectSize.X = 1;
                rectSize.Width = Width - (bNeedVScrollBar ? _sbVirtical.Width : 0) - 2;
                rectSize.Y = Height - _sbHorizontal.Height - 1;
                rectSize.Height = _sbHorizontal.Height;
                _sbHorizontal.Location = rectSize.Location;
                _sbHorizontal.Size = rectSize.Size;
                _sbHorizontal.Minimum = 0;
                _sbHorizontal.Maximum = _columnWidths.TotalWidth;
                // Small change is the average column width; large change works out to the cell
                // area width, TotalWidth minus (TotalWidth minus cell width).
                _sbHorizontal.SmallChange = _columnWidths.TotalWidth / _viewSource.Columns.Count;
                _sbHorizontal.LargeChange = Math.Max(0, _columnWidths.TotalWidth - intStopDifference);
                _sbHorizontal.Enabled = true;
                _sbHorizontal.RightToLeft = RightToLeft;
                _sbHorizontal.Visible = true;
            }
            else
            {
                _sbHorizontal.Visible = false;
            }
            int intOffsetAdjust = _intHorizontalOffset;
            // Clamps the offset to the range from -(TotalWidth - cell width + 1) to 0. With 500
            // pixels of columns in a 300-pixel area that is -201 to 0; when the columns fit, the
            // offset becomes 0.
            intOffsetAdjust = Math.Max(intOffsetAdjust, (_columnWidths.TotalWidth - _rectCellArea.Width + 1) * -1);
            intOffsetAdjust = Math.Min(intOffsetAdjust, 0);
            _intHorizontalOffset = intOffsetAdjust;
            if (_sbHorizontal.Value != _intHorizontalOffset * -1)
            {
                _sbHorizontal.SetValueChecked(_intHorizontalOffset * -1);
            }
            ResumeLayout();
        }
        
        private void SetScrollLineOffset(int intOffset, bool bCloseEditor)
        {
            if (_viewSource == null)
            {
                return;
            }
            // Lays out first, so _intNumberVisibleLines is current before clamping.
            if (_bUpdateLayout)
            {
                _bUpdateLayout = false;
                UpdateLayout();
            }
            // The highest offset keeps the last line at the bottom: 50 lines with 20 visible allow
            // offsets 0 to 30.
            intOffset = Math.Min(intOffset, _rowHeights.TotalLines - _intNumberVisibleLines);
            intOffset = Math.Max(intOffset, 0);
            int intDifference = intOffset - _intVirticalOffset;
            if (intDifference != 0)
            {
                Row rowTopScrollRow;
                if (intDifference < 0)
                {
                    // scrolling up
                    _intVirticalOffset -= _intTopRowLineOffset;
                    // Scrolling up first rewinds to the start of the top row, then steps back
                    // whole rows until the running offset is at or before the target; the
                    // remainder becomes the line offset into that row.
                    intDifference = intOffset - _intVirticalOffset;
                    while (intDifference < 0)
                    {
                        // Move back top row until scrolled row intercepts top of the screen, handles steeping back across rows of different heights
                        _intTopVisibleRow--;
                        rowTopScrollRow = _viewSource.Rows[_intTopVisibleRow];
                        _intVirticalOffset -= _rowHeights[rowTopScrollRow];
                        intDifference = intOffset - _intVirticalOffset;
                    }
                    _intTopRowLineOffset = intDifference;
                    intDifference = 0;
                }
                if (intDifference > 0)
                {
                    // scrolling down
                    rowTopScrollRow = _viewSource.Rows[_intTopVisibleRow];
                    // Scrolling down first advances to the start of the next row, then moves down
                    // while the target is at or past the end of the new top row. The final
                    // difference lies between minus the row height and -1, so height plus
                    // difference is the target's line within that row.
                    _intVirticalOffset += _rowHeights[rowTopScrollRow] - _intTopRowLineOffset;
                    intDifference = intOffset - _intVirticalOffset;
                    while (intDifference >= 0)
                    {
                        // Move to next top row until scrolled row intercepts end of scrolled row, handles steeping across rows of different heights
                        _intTopVisibleRow++;
                        rowTopScrollRow = _viewSource.Rows[_intTopVisibleRow];
                        _intVirticalOffset += _rowHeights[rowTopScrollRow];
                        intDifference = intOffset - _intVirticalOffset;
                    }
                    _intTopRowLineOffset = (_rowHeights[rowTopScrollRow] + intDifference) % _rowHeights[rowTopScrollRow];
                    intDifference = 0;
                }
                // The offset is then set to the exact target, and the scroll bar, hover cell and
                // cursor are refreshed.
                _intVirticalOffset = intOffset;
                Invalidate();
                _sbVirtical.SetValueChecked(_intVirticalOffset);
                // A scroll normally commits and closes the editor.
                if (bCloseEditor)
                {
                    Editor_Close(true);
                }
                CheckMouseHover();
            }
        }
        
        private void CheckReIndexTopRow()
        {
            if (_bReIndexTopRow)
            {
                _bReIndexTopRow = false;
                SetScrollLineOffsetAbsolute(_intVirticalOffset, !_bCreatingEditor);
            }
        }

        /// <summary>
        /// Recomputes the top row by summing row heights from row 0 until the running total passes
        /// the clamped offset, for when the cached top row may no longer match the rows. With
        /// heights 2, 1 and 3 and offset 4, the totals are 2, 3 and 6, stopping on row 2 with line
        /// offset (3 + 4 - 6) % 3 = 1.
        /// </summary>
        private void SetScrollLineOffsetAbsolute(int intOffset, bool bCloseEditor)
        {
            if (_viewSource == null)
            {
                return;
            }
            if (_viewSource.Rows.Count == 0)
            {
                _intTopVisibleRow = 0;
                _intVirticalOffset = 0;
            }
            else
            {
                intOffset = Math.Min(intOffset, _rowHeights.TotalLines - _intNumberVisibleLines);
                intOffset = Math.Max(intOffset, 0);
                _intTopVisibleRow = -1;
                _intVirticalOffset = 0;
                int intDifference;
                Row rowTopScrollRow;
                // scrolling down
                do
                {
                    _intTopVisibleRow++;
                    rowTopScrollRow = _viewSource.Rows[_intTopVisibleRow];
                    _intVirticalOffset += _rowHeights[rowTopScrollRow];
                    intDifference = intOffset - _intVirticalOffset;
                }
                while (intDifference >= 0);
                _intTopRowLineOffset = (_rowHeights[rowTopScrollRow] + intDifference) % _rowHeights[rowTopScrollRow];
                _intVirticalOffset = intOffset;
            }
            _sbVirtical.SetValueChecked(_intVirticalOffset);
            if (bCloseEditor)
            {
                Editor_Close(true);
            }
            CheckMouseHover();
        }

        /// <summary>
        /// Clamps to the same range as UpdateLayout. A change repaints, sets the bar to the
        /// positive value, commits and closes any editor, and refreshes the hover state.
        /// </summary>
        private void SetScrollHorizontalOffset(int intOffset)
        {
            if (_viewSource == null)
            {
                return;
            }
            intOffset = Math.Max(intOffset, (_columnWidths.TotalWidth - _rectCellArea.Width + 1) * -1);
            intOffset = Math.Min(intOffset, 0);
            if (intOffset != _intHorizontalOffset)
            {
                _intHorizontalOffset = intOffset;
                Invalidate();
                _sbHorizontal.SetValueChecked(_intHorizontalOffset * -1);
                Editor_Close(true);
                CheckMouseHover();
            }
        }

        /// <summary>
        /// Counts the digits of the row count as floor(log10) + 1, so 1,234 rows give 4, builds the
        /// zero-padded format, and sizes the row header to the width of that many zeros plus two
        /// average digit widths. If four zeros measure 28 pixels, the header is 28 + 2 x 7 = 42.
        /// With row numbers off or no rows, the count is 0 and the header is three zero widths.
        /// Returns true only when the digit count changed.
        /// </summary>
        private bool UpdateLineNumberFormat(Graphics grUpdate)
        {
            if (_viewSource == null)
            {
                return false;
            }
            int intLineNumberDigits = 0;
            if (_bShowLineNumbers && _viewSource.Rows.Count > 0)
            {
                intLineNumberDigits = (int)Math.Floor(Math.Log10(_viewSource.Rows.Count)) + 1;
            }
            if (_intRowHeaderDigits != intLineNumberDigits)
            {
                _intRowHeaderDigits = intLineNumberDigits;
                string strHeaderWidthString;
                if (_intRowHeaderDigits > 0)
                {
                    _strLineNumFormat = "{0:" + new string('0', _intRowHeaderDigits) + "}";
                    strHeaderWidthString = new string('0', _intRowHeaderDigits);
                }
                else
                {
                    _strLineNumFormat = string.Empty;
                    strHeaderWidthString = "0";
                }
                SizeF szfMeasure = MeasureStringSize(grUpdate, strHeaderWidthString, null, false);
                _intRowHeaderWidth = (int)Math.Ceiling(szfMeasure.Width);
                _intRowHeaderWidth += 2 * (_intRowHeaderWidth / (_intRowHeaderDigits > 0 ? _intRowHeaderDigits : 1));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Remeasures the line height from a sample string, then derives every text color, brush
        /// and pen from BackColor, ForeColor, ForeColorML, the alternating and preview colors and
        /// the system highlight color, through the color extension methods. The header height is
        /// 1.5 lines, truncated, so 15-pixel lines give 22. The row header brushes take the current
        /// _intRowHeaderWidth, which is why a width change triggers this rebuild.
        /// </summary>
        private void UpdateDynamicResources(Graphics grUpdate)
        {
            Color colBackDark;
            Color colBackLight;
            Color colForeNormal;
            Color colForeNormalML;
            Color colBackHighLight;
            Color colBackHighLightAlt;
            Color colForeHighLight;
            Color colCellBorder;
            _intLineHeight = MeasureDisplayStringHeight(grUpdate, @"@Xy", Font);
            _intLineHeight = Math.Max(_intLineHeight, MIN_LINE_HEIGHT);
            _intColumnHeaderHeight = (int)(_intLineHeight * 1.5);
            colBackLight = BackColor;
            colBackDark = _colAltBackColor.AlignBrightness(BackColor);
            colForeNormal = ForeColor.HighContrast(colBackLight);
            colForeNormalML = _colForeColorML.HighContrast(colBackLight);
            colBackHighLight = colBackLight.Combine(SystemColors.Highlight, 0.6f);
            colBackHighLightAlt = colBackDark.Combine(SystemColors.Highlight, 0.6f);
            colForeHighLight = ForeColor.HighContrast(colBackHighLight);
            colCellBorder = colBackLight.Reject(0.45f);
            Color colFlatBack = colForeNormal.HighContrast(colCellBorder);
            colCellBorder = colCellBorder.LightenHSL(0.7);
            _colHeaderColText = colFlatBack;
            _brHeaderColText.Resource = new SolidBrush(_colHeaderColText);
            _colHeaderRowText = colFlatBack.Reject(0.2);
            _brHeaderBackFlat.Resource = new SolidBrush(colCellBorder);
            _brHeaderBackColumn.Resource = CreateShadeBrush(_intColumnHeaderHeight, colCellBorder, LinearGradientMode.Vertical);
            _brHeaderBackColumnSel.Resource = CreateShadeBrush(_intColumnHeaderHeight, colCellBorder.Combine(SystemColors.Highlight, 0.25), LinearGradientMode.Vertical);
            _brHeaderBackRow.Resource = CreateShadeBrush(_intRowHeaderWidth, colCellBorder, LinearGradientMode.Horizontal);
            _brHeaderBackRowSel.Resource = CreateShadeBrush(_intRowHeaderWidth, colCellBorder.Combine(SystemColors.Highlight, 0.25), LinearGradientMode.Horizontal);

            // normal text
            _colNormalText = colForeNormal;
            _colReadOnlyText = colForeNormal.Reject(0.3f);
            _colHightlightText = colForeHighLight;
            _colNormalMLText = colForeNormalML;
            _colReadOnlyMLText = colForeNormalML.Reject(0.3f);

            _brNormalBack.Resource = new SolidBrush(colBackLight);
            _brNormalBackAlt.Resource = new SolidBrush(colBackDark);
            _brHighLightBack.Resource = new SolidBrush(colBackHighLight);
            _brHighLightBackAlt.Resource = new SolidBrush(colBackHighLightAlt);
            // Alpha 160 lets the background chosen for the cell show through the preview
            // highlight.
            _brPreviewHightlighBack.Resource = new SolidBrush(Color.FromArgb(160, _colPreviewHighlight));
            _penCellBorder.Resource = new Pen(colBackLight.Reject(0.2));
            _penCellBorderThick.Resource = new Pen(colBackLight.Reject(0.25), 2f);
            // The hover shade has alpha 15, so it only tints whatever it covers.
            _brShadeLight.Resource = new SolidBrush(Color.FromArgb(15, SystemColors.Highlight));
        }

        /// <summary>
        /// Finds the bounds of the whole string with MeasureCharacterRanges inside a very large
        /// box, then measures the text with TextRenderer inside those bounds and returns the
        /// height, truncated to whole pixels.
        /// </summary>
        public static int MeasureDisplayStringHeight(
            System.Drawing.Graphics graphics, 
            string text, 
            System.Drawing.Font font)
        {
            System.Drawing.StringFormat format = new System.Drawing.StringFormat();
            System.Drawing.RectangleF rect = new System.Drawing.RectangleF(0, 0, ColumnWidthCollection.MaxColumnBound, 
                ColumnWidthCollection.MaxColumnBound);
            System.Drawing.CharacterRange[] ranges = {new System.Drawing.CharacterRange(0, text.Length) };
            format.SetMeasurableCharacterRanges(ranges);
            System.Drawing.Region[] regions = graphics.MeasureCharacterRanges(text, font, rect, format);
            rect = regions[0].GetBounds(graphics);
            SizeF szfMeasure = TextRenderer.MeasureText(graphics, text, font, rect.Size.ToSize(), TextFormatFlags.EndEllipsis | TextFormatFlags.ExpandTabs | TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding);
            return (int)szfMeasure.Height;
        }

        private void InitialiseStaticResources()
        {
        }

        /// <summary>
        /// Makes a linear gradient across intSize pixels in the given direction: the base color up
        /// to 80%, a lighter band from 90% to 95%, then back to the base color at 100%. The size is
        /// held at 1 or more, so the brush rectangle is never empty.
        /// </summary>
        private Brush CreateShadeBrush(int intSize, Color colBase, LinearGradientMode linearGradientMode)
        {
            ColorBlend cbBlend = new ColorBlend(5);
            RectangleF rectBrush = new RectangleF();
            intSize = Math.Max(intSize, 1);
            switch (linearGradientMode)
            {
                case LinearGradientMode.Horizontal:
                    rectBrush = new Rectangle(0, 0, intSize, 2);
                    break;
                case LinearGradientMode.Vertical:
                    rectBrush = new Rectangle(0, 0, 2, intSize);
                    break;
            }
            LinearGradientBrush lgbShade = new LinearGradientBrush(rectBrush, colBase, colBase, linearGradientMode);
            cbBlend.Positions[0] = 0f;
            cbBlend.Colors[0] = colBase.LightenHSL(0.0);
            cbBlend.Positions[1] = 0.8f;
            cbBlend.Colors[1] = colBase.LightenHSL(0.0);
            cbBlend.Positions[2] = 0.90f;
            cbBlend.Colors[2] = colBase.LightenHSL(0.20);
            cbBlend.Positions[3] = 0.95f;
            cbBlend.Colors[3] = colBase.LightenHSL(0.20);
            cbBlend.Positions[4] = 1f;
            cbBlend.Colors[4] = colBase.LightenHSL(0.0);
            lgbShade.InterpolationColors = cbBlend;
            return lgbShade;
        }
        #endregion

        #region Editor
        
        /// <summary>
        /// Opens an in-place editor over a cell and returns whether it opened. It refuses when
        /// there is no view, the grid is read-only, the target is not a single cell after
        /// ValidateFull, or the column is read-only. Otherwise it commits any previous editor,
        /// scrolls the cell into view, creates the editor type chosen for the column and value,
        /// lets CellEditBegin handlers load it, sizes it to at least the cell, keeps it inside the
        /// cell area, and adds it as a focused child control.
        /// </summary>
        private bool Editor_Open(Cell cellEdit, bool selectAll)
        {
            if (_viewSource == null)
            {
                return false;
            }
            cellEdit.ValidateFull(_viewSource.Columns.Count, _viewSource.Rows.Count);
            if (_bReadOnly)
            {
                return false;
            }
            // Check editing cell, not having one not a problem
            if (!cellEdit.IsCell)
            {
                return false;
            }
            bool bEditorOpened = false;
            Editor_Close(true);
            _cellEditing = cellEdit;
            Row rowEdit = _viewSource.Rows[_cellEditing.Row];
            Column columnEdit = _viewSource.Columns[_cellEditing.Column];
            if (columnEdit.ReadOnly ?? false)
            {
                _cellEditing = Cell.Empty;
                return false;
            }
            _bCreatingEditor = true;
            SetScrollHorizontalOffset(_intHorizontalOffset + GetCellScreenColumnOffset(_cellEditing));
            SetScrollLineOffset(_intVirticalOffset + GetCellScreenRowOffset(_cellEditing), true);
            Control conTemp;
            ICellEditor iceTemp;
            // Format value
            object obCurrentValue = rowEdit[columnEdit];
            Type tEditorType = CellEditor.GetEditorType(columnEdit, obCurrentValue);
            // Only text editors get the column's edit formatting; other editor types receive the
            // raw value.
            if (tEditorType == typeof(EditorText))
            {
                obCurrentValue = columnEdit.FormatValueForEdit(obCurrentValue);
            }
            // Create editor
            conTemp = Activator.CreateInstance(tEditorType) as Control;
            if (conTemp != null)
            {
                iceTemp = conTemp as ICellEditor;
                if (iceTemp != null)
                {
                    bool bEditValueHandled = false;
                    Rectangle rectCell = Rectangle.Empty;
                    OnCellEditorOpening();
                    iceTemp.Initialise(this, Font, columnEdit);
                    OnCellEditBegin(_cellEditing.Column, _cellEditing.Row, iceTemp, ref bEditValueHandled);
                    if (!bEditValueHandled)
                    {
                        iceTemp.CellValue = obCurrentValue;
                    }
                    CellToRect(ref _cellEditing, ref rectCell);
                    using (Graphics grWorkingGraphics = CreateGraphics())
                    {
                        EditorText etText = iceTemp as EditorText;
                        int intMinimumHeight;
                        int intRowHeight = _rowHeights[rowEdit];
                        // The width is the cell width less 1 or the editor's minimum, whichever is
                        // larger. A text editor over a row several lines tall becomes multi-line
                        // and takes exactly the cell height.
                        conTemp.Width = Math.Max(rectCell.Width - 1, iceTemp.GetMinimumWidth(grWorkingGraphics, rectCell));
                        intMinimumHeight = Math.Max(rectCell.Height - 1, iceTemp.GetMinimumHeight(grWorkingGraphics, rectCell, intRowHeight));
                        if (etText != null && intRowHeight > 1)
                        {
                            etText.SetMultiline(true);
                            conTemp.Width = Math.Max(rectCell.Width - 1, iceTemp.GetMinimumWidth(grWorkingGraphics, rectCell));
                            intMinimumHeight = rectCell.Height - 1;
                        }
                        conTemp.Height = intMinimumHeight;
                    }
                    // The editor is placed one pixel inside the cell border, then shifted left or
                    // up by any overhang past the cell area, and finally clipped to the client
                    // rectangle. A 150-pixel editor starting at 400 in an area ending at 500 moves
                    // left 50.
                    conTemp.Location = new Point(rectCell.X + 1, rectCell.Y + 1);
                    if (conTemp.Bounds.Right > _rectCellArea.Right)
                    {
                        int intOverlap = _rectCellArea.Right - conTemp.Bounds.Right;
                        conTemp.Location = new Point(conTemp.Location.X + intOverlap, conTemp.Location.Y);
                    }
                    if (conTemp.Bounds.Bottom > _rectCellArea.Bottom)
                    {
                        int intOverlap = _rectCellArea.Bottom - conTemp.Bounds.Bottom;
                        conTemp.Location = new Point(conTemp.Location.X, conTemp.Location.Y + intOverlap);
                    }
                    conTemp.Bounds = Rectangle.Intersect(conTemp.Bounds, ClientRectangle);
                    conTemp.Visible = true;
                    // Its key events are routed to _controlEditor_KeyDown, so navigation keys keep
                    // working during an edit.
                    conTemp.KeyDown += _controlEditor_KeyDown;
                    // Drawing is suspended while the editor joins the child controls and takes
                    // focus. Refresh then repaints synchronously, with the row and column grown to
                    // the editor's size.
                    WelmeLio.Windows.API.Helper.ControlHelper.SuspendDrawing(this);
                    _controlEditor = conTemp;
                    Controls.Add(_controlEditor);
                    _controlEditor.Select();
                    iceTemp.PrepareForEdit(selectAll);
                    WelmeLio.Windows.API.Helper.ControlHelper.ResumeDrawing(this);
                    this.Refresh();
                    bEditorOpened = true;
                }
                else
                {
                    // A control that is not an ICellEditor is disposed, and no editor opens.
                    conTemp.Dispose();
                }
            }
            _bCreatingEditor = false;
            return bEditorOpened;
        }
        
        private bool Editor_IsShowing()
        {
            return _controlEditor != null;
        }
        
        /// <summary>
        /// Closes the current editor and returns true if one was open. The field is cleared first,
        /// so sizing falls back to the stored widths and heights, and nested calls see no editor.
        /// With bSaveChanges, CellEditCommit handlers run first; if none handles the value, the
        /// editor's value is written to the row.
        /// </summary>
        private bool Editor_Close(bool bSaveChanges)
        {
            if (_viewSource == null)
            {
                return false;
            }
            if (_controlEditor != null)
            {
                ICellEditor iceTemp;
                Control control = _controlEditor;
                _controlEditor = null;
                _bDirectEdit = false;
                iceTemp = control as ICellEditor;
                if (iceTemp != null)
                {
                    if (bSaveChanges)
                    {
                        bool bEditValueHandled = false;
                        OnCellEditCommit(_cellEditing.Column, _cellEditing.Row, iceTemp, ref bEditValueHandled);
                        if (!bEditValueHandled)
                        {
                            // Rows or columns may have changed while the editor was open, so the
                            // position is checked again and the value is only written if it is
                            // still a cell.
                            _cellEditing.ValidateFull(_viewSource.Columns.Count, _viewSource.Rows.Count);
                            if (_cellEditing.IsCell)
                            {
                                Column columnEdit = _viewSource.Columns[_cellEditing.Column];
                                _viewSource.Rows[_cellEditing.Row][columnEdit] = iceTemp.CellValue;
                            }
                        }
                    }
                }
                _cellEditing = Cell.Empty;
                // The control is removed, unhooked and disposed before CellEditorClosed is raised.
                Controls.Remove(control);
                Invalidate();
                control.KeyDown -= _controlEditor_KeyDown;
                control.Dispose();
                control = null;
                OnCellEditorClosed();
                return true;
            }
            return false;
        }
        #endregion
        #region Keyboard
        
        /// <summary>
        /// Navigation keys the editor does not want are handled as grid keys and marked handled, so
        /// the editor does not also act on them.
        /// </summary>
        private void _controlEditor_KeyDown(object sender, KeyEventArgs e)
        {
            ICellEditor iceTemp = sender as ICellEditor;
            if (iceTemp != null)
            {
                if (Keyboard_IsControlKey(e.KeyData)
                    && !iceTemp.WantsInputKey(e.KeyData, true))
                {
                    Keyboard_ProcessControlKey(e.KeyData, true);
                    e.Handled = true;
                }
            }
        }
        
        /// <summary>
        /// Keys the grid treats as navigation or edit commands. Modifiers are masked off, so Shift,
        /// Control and Alt variants count too.
        /// </summary>
        private bool Keyboard_IsControlKey(Keys keyData)
        {
            bool bIsControlKey = false;
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Tab:
                case Keys.Return:
                case Keys.Escape:
                case Keys.Prior:
                case Keys.Next:
                case Keys.End:
                case Keys.Home:
                case Keys.Left:
                case Keys.Up:
                case Keys.Right:
                case Keys.Down:
                case Keys.Delete:
                case Keys.F2:
                    bIsControlKey = true;
                    break;
            }
            return bIsControlKey;
        }
        
        /// <summary>
        /// Computes a new current cell from the key and its modifiers, and applies it once at the
        /// end. Shift extends the selection from the anchor unless a case resets bShiftDown. Where
        /// the key calls for it, the editor is committed or discarded first.
        /// </summary>
        private void Keyboard_ProcessControlKey(Keys keyData, bool bFromEditor)
        {
            Cell cellPosition = _cellSelCurrent;
            bool bShiftDown = (keyData & Keys.Shift) == Keys.Shift;
            Keys kKey = keyData & Keys.KeyCode;
            switch (kKey)
            {
                case Keys.Escape:
                    Editor_Close(false);
                    break;
                case Keys.Tab:
                    if (!bShiftDown)
                    {
                        // Tab wraps across rows: from the last of 5 columns it goes to column 0 of
                        // the next row, and Shift+Tab wraps back to the last column of the
                        // previous row. Tab never extends the selection.
                        cellPosition.Column++;
                        if (cellPosition.Column >= _viewSource.Columns.Count)
                        {
                            cellPosition.Column = 0;
                            cellPosition.Row++;
                        }
                    }
                    else
                    {
                        cellPosition.Column--;
                        if (cellPosition.Column < 0)
                        {
                            cellPosition.Column = _viewSource.Columns.Count - 1;
                            cellPosition.Row--;
                        }
                    }
                    if (Editor_IsShowing())
                    {
                        Editor_Close(true);
                    }
                    bShiftDown = false;
                    break;
                case Keys.F2:
                    // F2 toggles: it commits an open editor, or opens one without selecting its
                    // text.
                    if (Editor_IsShowing())
                    {
                        Editor_Close(true);
                    }
                    else
                    {
                        Editor_Open(_cellSelCurrent, false);
                    }
                    break;
                case Keys.Return:
                    // With an editor open, Return commits it. After an edit started by typing, on
                    // a single-cell selection, it also moves down, or up with Shift. Without an
                    // editor, Return opens one unless Alt is held.
                    if (Editor_IsShowing())
                    {
                        if (_bDirectEdit && Selection.BlockShape == CellBlock.Shape.Single)
                        {
                            if (!bShiftDown)
                            {
                                cellPosition.Row++;
                            }
                            else
                            {
                                cellPosition.Row--;
                            }
                            bShiftDown = false;
                        }
                        Editor_Close(true);
                    }
                    else if ((keyData & Keys.Alt) == 0)
                    {
                        Editor_Open(_cellSelCurrent, false);
                    }
                    break;
                case Keys.Up:
                    // With Alt held, an arrow key leaves the position unchanged.
                    if ((keyData & Keys.Alt) == 0)
                    {
                        cellPosition.Row--;
                    }
                    break;
                case Keys.Down:
                    if ((keyData & Keys.Alt) == 0)
                    {
                        cellPosition.Row++;
                    }
                    break;
                case Keys.Left:
                    if ((keyData & Keys.Alt) == 0)
                    {
                        cellPosition.Column--;
                    }
                    break;
                case Keys.Right:
                    if ((keyData & Keys.Alt) == 0)
                    {
                        cellPosition.Column++;
                    }
                    break;
                case Keys.Home:
                    // Control+Home goes to the first cell, Alt+Home to the first row in the same
                    // column, and plain Home to the first column of the row.
                    if ((keyData & Keys.Control) == Keys.Control)
                    {
                        cellPosition.Column = 0;
                        cellPosition.Row = 0;
                    }
                    else if ((keyData & Keys.Alt) == Keys.Alt)
                    {
                        cellPosition.Row = 0;
                    }
                    else
                    {
                        cellPosition.Column = 0;
                    }
                    break;
                case Keys.End:
                    // End mirrors Home, going to the last column, the last row, or both.
                    if ((keyData & Keys.Control) == Keys.Control)
                    {
                        cellPosition.Column = _viewSource.Columns.Count - 1;
                        cellPosition.Row = _viewSource.Rows.Count - 1;
                    }
                    else if ((keyData & Keys.Alt) == Keys.Alt)
                    {
                        cellPosition.Row = _viewSource.Rows.Count - 1;
                    }
                    else
                    {
                        cellPosition.Column = _viewSource.Columns.Count - 1;
                    }
                    break;
                case Keys.Prior:
                    // Page Up and Page Down move by the number of visible lines, counted as rows.
                    cellPosition.Row -= _intNumberVisibleLines;
                    break;
                case Keys.Next:
                    cellPosition.Row += _intNumberVisibleLines;
                    break;
            }
            if (cellPosition != _cellSelCurrent)
            {
                // ValidateFull is applied before the move, and the cell reached also becomes the
                // last-hit cell.
                cellPosition.ValidateFull(_viewSource.Columns.Count, _viewSource.Rows.Count);
                SetCurrentCell(cellPosition, !bShiftDown, true);
                _cellLastHit = _cellSelCurrent;
            }
        }
        #endregion
        #region Utility functionality

        private bool IsAllSelected()
        {
            if (_cellSelCurrent.IsAll)
            {
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// A column between the current and anchor columns is Full when the selection covers whole
        /// columns and Cell otherwise; select-all makes every column Full.
        /// </summary>
        private SelectionScope IsColumnSelected(int intColumn)
        {
            if (_cellSelCurrent.IsAll)
            {
                return SelectionScope.Full;
            }
            if (intColumn >= Math.Min(_cellSelCurrent.Column, _cellSelTrailing.Column)
                && intColumn <= Math.Max(_cellSelCurrent.Column, _cellSelTrailing.Column))
            {
                if (!_cellSelCurrent.IsFullColumn)
                {
                    return SelectionScope.Cell;
                }
                else
                {
                    return SelectionScope.Full;
                }
            }
            return SelectionScope.None;
        }
        
        /// <summary>
        /// A row between the current and anchor rows is Full when the selection covers whole rows
        /// and Cell otherwise; select-all makes every row Full.
        /// </summary>
        private SelectionScope IsRowSelected(int intRow)
        {
            if (_cellSelCurrent.IsAll)
            {
                return SelectionScope.Full;
            }
            if (intRow >= Math.Min(_cellSelCurrent.Row, _cellSelTrailing.Row)
                && intRow <= Math.Max(_cellSelCurrent.Row, _cellSelTrailing.Row))
            {
                if (!_cellSelCurrent.IsFullRow)
                {
                    return SelectionScope.Cell;
                }
                else
                {
                    return SelectionScope.Full;
                }
            }
            return SelectionScope.None;
        }
        
        /// <summary>
        /// Whole-column selections test only the column range, whole-row selections only the row
        /// range, and cell selections both ranges. With anchor (1, 5) and current (3, 2), the
        /// selection covers columns 1 to 3 and rows 2 to 5.
        /// </summary>
        private bool IsCellSelected(int intColumn, int intRow)
        {
            if (_cellSelCurrent.IsAll)
            {
                return true;
            }
            if (_cellSelCurrent.IsFullColumn)
            {
                return intColumn >= Math.Min(_cellSelCurrent.Column, _cellSelTrailing.Column)
                    && intColumn <= Math.Max(_cellSelCurrent.Column, _cellSelTrailing.Column);
            }
            if (_cellSelCurrent.IsFullRow)
            {
                return intRow >= Math.Min(_cellSelCurrent.Row, _cellSelTrailing.Row)
                    && intRow <= Math.Max(_cellSelCurrent.Row, _cellSelTrailing.Row);
            }
            return (intColumn >= Math.Min(_cellSelCurrent.Column, _cellSelTrailing.Column)
                    && intColumn <= Math.Max(_cellSelCurrent.Column, _cellSelTrailing.Column))
                   && (intRow >= Math.Min(_cellSelCurrent.Row, _cellSelTrailing.Row)
                       && intRow <= Math.Max(_cellSelCurrent.Row, _cellSelTrailing.Row));
        }
        
        /// <summary>
        /// True when a cell or whole-column selection spans this column; used for header and hover
        /// decisions.
        /// </summary>
        private bool IsColumnCellSelected(int intColumn)
        {
            if (_cellSelCurrent.IsAll)
            {
                return true;
            }
            return (_cellSelCurrent.IsFullColumn || _cellSelCurrent.IsCell)
                && (intColumn >= Math.Min(_cellSelCurrent.Column, _cellSelTrailing.Column)
                    && intColumn <= Math.Max(_cellSelCurrent.Column, _cellSelTrailing.Column));
        }
        
        /// <summary>
        /// True when a cell or whole-row selection spans this row.
        /// </summary>
        private bool IsRowCellSelected(int intRow)
        {
            if (_cellSelCurrent.IsAll)
            {
                return true;
            }
            return (_cellSelCurrent.IsFullRow || _cellSelCurrent.IsCell)
                && (intRow >= Math.Min(_cellSelCurrent.Row, _cellSelTrailing.Row)
                    && intRow <= Math.Max(_cellSelCurrent.Row, _cellSelTrailing.Row));
        }
        
        private bool IsCellCurrent(int intColumn, int intRow)
        {
            return intColumn == _cellSelCurrent.Column && intRow == _cellSelCurrent.Row;
        }
        
        /// <summary>
        /// Resolves the column when the point is within the visible cell area's width, and the row
        /// when it is within its height; outside, that axis is -1 with the header strip as its
        /// area. It then picks the region: the corner, a cell, a row or column header, or a resize
        /// band within 5 pixels of a header edge.
        /// </summary>
        private void UpdateHitTest(Point pntLocation, ref HitTestInfo htiUpdate)
        {
            htiUpdate.Cell = Cell.Empty;
            if ((pntLocation.X >= _rectVisibleCellArea.Left) && (pntLocation.X < _rectVisibleCellArea.Right))
            {
                PointToColumn(pntLocation, ref htiUpdate.Cell, ref htiUpdate.Area);
            }
            else
            {
                htiUpdate.Area.X = 0;
                htiUpdate.Area.Width = _intRowHeaderWidth;
                htiUpdate.Cell.Column = -1;
            }
            if ((pntLocation.Y >= _rectVisibleCellArea.Top) && (pntLocation.Y < _rectVisibleCellArea.Bottom))
            {
                PointToRow(pntLocation, ref htiUpdate.Cell, ref htiUpdate.Area);
            }
            else
            {
                htiUpdate.Area.Y = 0;
                htiUpdate.Area.Height = _intColumnHeaderHeight;
                htiUpdate.Cell.Row = -1;
            }
            if (_rectHeaderEmptyArea.Contains(pntLocation))
            {
                htiUpdate.GridRegion = GridRegion.HeaderEmpty;
            }
            else
            {
                // Bound check with captured cell
                if (_rectVisibleCellArea.Contains(pntLocation))
                {
                    if (htiUpdate.Cell.IsCell)
                    {
                        htiUpdate.GridRegion = GridRegion.Cell;
                        return;
                    }
                    htiUpdate.GridRegion = GridRegion.None;
                }
                // Check Areas
                else if (_rectRowHeaderArea.Contains(pntLocation))
                {
                    htiUpdate.GridRegion = GridRegion.RowHeader;
                    // Sly check for resize
                    if ((_autoHeightRows != AutoHeight.Expand)
                        && (((htiUpdate.Cell.Row > 0) && (pntLocation.Y < htiUpdate.Area.Top + 5))
                            || ((htiUpdate.Cell.Row >= 0) && (pntLocation.Y > htiUpdate.Area.Bottom - 5))))
                    {
                        // In the row header, a point near a row's top edge counts as a resize
                        // except on the first row, and a point near its bottom edge counts for any
                        // row. Expand mode never offers a row resize.
                        htiUpdate.GridRegion = GridRegion.RowHeaderSize;
                    }
                }
                else if (_rectColumnHeaderArea.Contains(pntLocation))
                {
                    htiUpdate.GridRegion = GridRegion.ColumnHeader;
                    // Sly check for resize
                    if (((htiUpdate.Cell.Column > 0) && (pntLocation.X < htiUpdate.Area.Left + 5))
                        || ((htiUpdate.Cell.Column >= 0) && (pntLocation.X > htiUpdate.Area.Right - 5)))
                    {
                        // In the column header, a point near a column's left edge counts as a
                        // resize except on the first column, and a point near its right edge
                        // counts for any column.
                        htiUpdate.GridRegion = GridRegion.ColumnHeaderSize;
                    }
                }
                else
                {
                    // Points outside all tracked areas, such as below the last row, hit nothing.
                    htiUpdate.GridRegion = GridRegion.None;
                    htiUpdate.Cell = Cell.Empty;
                }
            }
        }
        
        /// <summary>
        /// A grab within 5 pixels of the leading edge resizes the previous column or row: the index
        /// steps back, and the area moves by that neighbour's size.
        /// </summary>
        private void UpdateHitTestForResize(Point pntLocation, ref HitTestInfo htiUpdate)
        {
            switch (_htiLastPosition.GridRegion)
            {
                case GridRegion.ColumnHeaderSize:
                    // Sly check for resize on neighbouring column use
                    if (pntLocation.X < htiUpdate.Area.Left + 5)
                    {
                        htiUpdate.Cell.Column--;
                        int intWidth = GetColumnWidth(htiUpdate.Cell.Column);
                        htiUpdate.Area.X -= intWidth;
                        htiUpdate.Area.Width = intWidth;
                    }
                    break;
                case GridRegion.RowHeaderSize:
                    // Sly check for resize on neighbouring row use
                    if (pntLocation.Y < htiUpdate.Area.Top + 5)
                    {
                        htiUpdate.Cell.Row--;
                        int intHight = GetRowHeight(htiUpdate.Cell.Row);
                        htiUpdate.Area.Y -= intHight;
                        htiUpdate.Area.Height = intHight;
                    }
                    break;
            }
        }
        
        private void PointToCell(Point pntLocation, ref Cell cellUpdate, ref Rectangle rectCell)
        {
            PointToColumn(pntLocation, ref cellUpdate, ref rectCell);
            PointToRow(pntLocation, ref cellUpdate, ref rectCell);
        }
        
        /// <summary>
        /// Walks the columns left to right and stops at the first one the point is left of or
        /// inside. A point in the row header therefore resolves to column 0, and a point past the
        /// last column to the last column. With no columns, the cell and rectangle are left as they
        /// were.
        /// </summary>
        private void PointToColumn(Point pntLocation, ref Cell cellUpdate, ref Rectangle rectCell)
        {
            int intDisplayIndex = _intHorizontalOffset + _intRowHeaderWidth;
            for (int intColIndex = 0; intColIndex < _viewSource.Columns.Count; intColIndex++)
            {
                int intColumnWidth = GetColumnWidth(intColIndex);
                rectCell.X = intDisplayIndex;
                rectCell.Width = intColumnWidth;
                cellUpdate.Column = intColIndex;
                if ((pntLocation.X < intDisplayIndex)
                    || ((pntLocation.X >= intDisplayIndex) && (pntLocation.X < intDisplayIndex + intColumnWidth)))
                {
                    break;
                }
                else
                {
                    intDisplayIndex += intColumnWidth;
                }
            }
        }
        
        /// <summary>
        /// Walks from the top visible row, upward for points above its start (rows partly hidden
        /// under the header) and downward otherwise, to the row whose span contains the point. With
        /// no rows, the point resolves to the header strip and row -1.
        /// </summary>
        private void PointToRow(Point pntLocation, ref Cell cellUpdate, ref Rectangle rectCell)
        {
            if (_viewSource.Rows.Count == 0)
            {
                rectCell.Y = 0;
                rectCell.Height = _intColumnHeaderHeight;
                cellUpdate.Row = -1;
                return;
            }
            int intRowIndex = _intTopVisibleRow;
            int intYOffset = _intColumnHeaderHeight + (_intTopRowLineOffset * _intLineHeight) * -1;
            int intRowHeight = 0;
            // Going up
            if (pntLocation.Y < intYOffset)
            {
                intRowHeight = GetRowHeight(intRowIndex);
                while ((intYOffset + intRowHeight >= pntLocation.Y) && (intRowIndex >= 0))
                {
                    intRowHeight = GetRowHeight(intRowIndex);
                    intYOffset -= intRowHeight;
                    intRowIndex--;
                }
                if (intRowIndex < -1)
                {
                    return;
                }
                rectCell.Y = intYOffset;
                rectCell.Height = intRowHeight;
                cellUpdate.Row = intRowIndex + 1;
            }
            else
            {
                // Going down
                while ((intYOffset <= pntLocation.Y) && (intRowIndex < _viewSource.Rows.Count))
                {
                    intRowHeight = GetRowHeight(intRowIndex);
                    intYOffset += intRowHeight;
                    intRowIndex++;
                }
                // A point below the last row resolves to the last row.
                if (intRowIndex <= _viewSource.Rows.Count)
                {
                    rectCell.Y = intYOffset - intRowHeight;
                    rectCell.Height = intRowHeight;
                    cellUpdate.Row = intRowIndex - 1;
                }
            }
        }
        
        private void CellToRect(ref Cell cellUpdate, ref Rectangle rectCell)
        {
            CellToColumn(ref cellUpdate, ref rectCell);
            CellToRow(ref cellUpdate, ref rectCell);
        }
        
        /// <summary>
        /// Adds up the widths of earlier columns from the scrolled left edge. A column index out of
        /// range leaves the rectangle's X and Width untouched.
        /// </summary>
        private void CellToColumn(ref Cell cellUpdate, ref Rectangle rectCell)
        {
            int intDisplayIndex = _intHorizontalOffset + _intRowHeaderWidth;
            for (int intColIndex = 0; intColIndex < _viewSource.Columns.Count; intColIndex++)
            {
                int intColumnWidth = GetColumnWidth(intColIndex);
                if (intColIndex == cellUpdate.Column)
                {
                    rectCell.X = intDisplayIndex;
                    rectCell.Width = intColumnWidth;
                    return;
                }
                intDisplayIndex += intColumnWidth;
            }
        }
        
        /// <summary>
        /// Row -1 maps to the column header strip. Other rows are found by walking up or down from
        /// the top visible row, as PointToRow does.
        /// </summary>
        private void CellToRow(ref Cell cellUpdate, ref Rectangle rectCell)
        {
            if (cellUpdate.Row == -1)
            {
                rectCell.Y = 0;
                rectCell.Height = _intColumnHeaderHeight;
                return;
            }
            int intRowIndex = _intTopVisibleRow;
            int intYOffset = _intColumnHeaderHeight + (_intTopRowLineOffset * _intLineHeight) * -1;
            int intRowHeight = 0;
            // Going up
            if (cellUpdate.Row < intRowIndex)
            {
                intRowHeight = GetRowHeight(intRowIndex);
                while ((intRowIndex >= cellUpdate.Row) && (intRowIndex >= 0))
                {
                    intRowHeight = GetRowHeight(intRowIndex);
                    intYOffset -= intRowHeight;
                    intRowIndex--;
                }
                if (intRowIndex < -1)
                {
                    return;
                }
                rectCell.Y = intYOffset;
                rectCell.Height = intRowHeight;
            }
            else
            {
                // Going down
                while ((intRowIndex <= cellUpdate.Row) && (intRowIndex < _viewSource.Rows.Count))
                {
                    intRowHeight = GetRowHeight(intRowIndex);
                    intYOffset += intRowHeight;
                    intRowIndex++;
                }
                if (intRowIndex <= _viewSource.Rows.Count)
                {
                    rectCell.Y = intYOffset - intRowHeight;
                    rectCell.Height = intRowHeight;
                }
            }
        }

        /// <summary>
        /// After a scroll, the cell under a still pointer changes, so the hit test, hover cell and
        /// cursor are refreshed; the scroll has already requested a repaint.
        /// </summary>
        private void CheckMouseHover()
        {
            Point pntMouse = PointToClient(MousePosition);
            UpdateHitTest(pntMouse, ref _htiLastPosition);
            if (_htiLastPosition.Cell != _cellMouseOver)
            {
                _cellMouseOver = _htiLastPosition.Cell;
            }
            UpdateMouseShape(_htiLastPosition);
        }

        private void UpdateMouseShape(HitTestInfo hitTestInfo)
        {
            switch (hitTestInfo.GridRegion)
            {
                case GridRegion.ColumnHeaderSize:
                    Cursor = Cursors.VSplit;
                    break;
                case GridRegion.RowHeaderSize:
                    Cursor = Cursors.HSplit;
                    break;
                default:
                    Cursor = Cursors.Default;
                    break;
            }
        }

        /// <summary>
        /// Returns the pixels to add to the horizontal offset so the column becomes fully visible:
        /// positive when its left edge is hidden behind the row header, negative when its right
        /// edge passes the cell area, and 0 otherwise. With a 40-pixel row header, offset -100 and
        /// an 80-pixel column 0, its left edge is at -60, so the result is 100 and the offset
        /// scrolls back to 0.
        /// </summary>
        private int GetCellScreenColumnOffset(Cell cellCheck)
        {
            int intCellHorizontal;
            int intCellRigth;
            int intCounter = 0;
            intCellHorizontal = _intHorizontalOffset + _intRowHeaderWidth;
            while ((intCounter < _viewSource.Columns.Count) && (intCounter < cellCheck.Column))
            {
                intCellHorizontal += GetColumnWidth(intCounter);
                intCounter++;
            }
            intCellRigth = intCellHorizontal + GetColumnWidth(intCounter);
            if (intCellHorizontal < _intRowHeaderWidth)
            {
                return _intRowHeaderWidth - intCellHorizontal;
            }
            else if (intCellRigth > _rectCellArea.Right - 1)
            {
                return (_rectCellArea.Right - 1) - intCellRigth;
            }
            return 0;
        }

        /// <summary>
        /// Returns the lines to add to the vertical offset. For rows above the top row, this is
        /// minus the line offset and minus the heights of the rows in between. For rows below, it
        /// is the lines through the target row beyond the visible lines, or 0 if the row already
        /// fits. With top row 0 at offset 0, one-line rows and 10 visible lines, row 12 yields 13 -
        /// 10 = 3.
        /// </summary>
        private int GetCellScreenRowOffset(Cell cellCheck)
        {
            int intOffset = 0;
            if (cellCheck.Row == _intTopVisibleRow)
            {
                return _intTopRowLineOffset * -1;
            }
            if (cellCheck.Row < _intTopVisibleRow)
            {
                int intCounter = _intTopVisibleRow;
                intOffset = _intTopRowLineOffset * -1;
                while ((intCounter > cellCheck.Row) && (intCounter > 0))
                {
                    intOffset -= intCounter > 0 ? _rowHeights[intCounter - 1] : 0;
                    intCounter--;
                }
            }
            if (cellCheck.Row > _intTopVisibleRow)
            {
                int intCounter = _intTopVisibleRow;
                int intRowCount = _viewSource.Rows.Count;
                intOffset = _intTopRowLineOffset * -1;
                while ((intCounter <= cellCheck.Row) && (intCounter < intRowCount))
                {
                    intOffset += _rowHeights[intCounter];
                    intCounter++;
                }
                intOffset -= _intNumberVisibleLines;
                intOffset = Math.Max(0, intOffset);
            }
            return intOffset;
        }

        /// <summary>
        /// Measures the header and the on-screen values, lets the column trim the width, and stores
        /// it. Returns whether the width changed.
        /// </summary>
        private bool AutoWidthSinlgeColumn(Column column)
        {
            if (_viewSource == null)
            {
                return false;
            }
            using (Graphics grPaint = CreateGraphics())
            {
                int intWidth = MeasureColumnWidth(grPaint, column);
                intWidth = column.CheckTrimWidth(intWidth);
                return _columnWidths.UpdateColumn(column, intWidth, true);
            }
        }

        /// <summary>
        /// Runs the same measurement for every column with one Graphics, and reports whether any
        /// width changed.
        /// </summary>
        private bool AutoWidthAllColumns()
        {
            if (_viewSource == null)
            {
                return false;
            }
            bool bChange = false;
            using (Graphics grPaint = CreateGraphics())
            {
                foreach (Column column in _viewSource.Columns)
                {
                    int intWidth = MeasureColumnWidth(grPaint, column);
                    intWidth = column.CheckTrimWidth(intWidth);
                    if (_columnWidths.UpdateColumn(column, intWidth, true))
                    {
                        bChange = true;
                    }
                }
            }
            return bChange;
        }

        /// <summary>
        /// Sets the row to the line count of its tallest cell, and reports whether its height
        /// changed.
        /// </summary>
        private bool AutoHeightSinlgeRow(Row row)
        {
            if (_viewSource == null)
            {
                return false;
            }
            bool bChange = false;
            using (Graphics grPaint = CreateGraphics())
            {
                int intLines = MeasureRowLines(grPaint, row);
                if (_rowHeights.UpdateRow(row, intLines))
                {
                    bChange = true;
                }
            }
            return bChange;
        }

        /// <summary>
        /// Sets each on-screen row to its measured line count, or to 1 with bSingle, walking from
        /// the top row down to the control's bottom. The walk uses the updated heights, so a row
        /// that grows can push later rows off screen and out of this pass.
        /// </summary>
        private bool AutoHeightVisibleRows(Graphics grPaint, bool bSingle)
        {
            if (_viewSource == null)
            {
                return false;
            }
            bool bChange = false;
            int intRowIndex = _intTopVisibleRow;
            Row rowThis;
            int intYOffset = _intColumnHeaderHeight + (_intTopRowLineOffset * _intLineHeight) * -1;
            while (intYOffset < Height)
            {
                if (intRowIndex >= _viewSource.Rows.Count)
                {
                    break;
                }
                rowThis = _viewSource.Rows[intRowIndex];
                int intLinesRequired;
                if (bSingle)
                {
                    intLinesRequired = 1;
                }
                else
                {
                    intLinesRequired = MeasureRowLines(grPaint, rowThis);
                }
                if (_rowHeights.UpdateRow(intRowIndex, intLinesRequired))
                {
                    bChange = true;
                }
                intYOffset += GetRowHeight(intRowIndex);
                intRowIndex++;
            }
            return bChange;
        }

        /// <summary>
        /// Returns the larger of the header width and the widths of the values in rows currently on
        /// screen; rows off screen are not measured.
        /// </summary>
        private int MeasureColumnWidth(
            Graphics grPaint
            , Column column)
        {
            int intMaxWidth = MeasureColumnHeaderWidth(grPaint, column);
            int intRowIndex = _intTopVisibleRow;
            Row rowDrawnRow;
            int intYOffset = _intColumnHeaderHeight + (_intTopRowLineOffset * _intLineHeight) * -1;
            while (intYOffset < Height)
            {
                if (intRowIndex >= _viewSource.Rows.Count)
                {
                    break;
                }
                rowDrawnRow = _viewSource.Rows[intRowIndex];
                int intValueWidth = MeasureCellWidth(grPaint, column, rowDrawnRow);
                intMaxWidth = Math.Max(intMaxWidth, intValueWidth);
                intYOffset += GetRowHeight(intRowIndex);
                intRowIndex++;
            }
            return intMaxWidth;
        }
        
        /// <summary>
        /// Returns the lines needed by the tallest cell in the row, or 0 when there are no columns.
        /// </summary>
        private int MeasureRowLines(
            Graphics grPaint
            , Row row)
        {
            int intMaxLines = 0;
            Column column;
            for (int intColIndex = 0; intColIndex < _viewSource.Columns.Count; intColIndex++)
            {
                column = _viewSource.Columns[intColIndex];
                int intValueWidth = MeasureCellLines(grPaint, column, row);
                intMaxLines = Math.Max(intMaxLines, intValueWidth);
            }
            return intMaxLines;
        }
        
        private int MeasureColumnHeaderWidth(
            Graphics grPaint
            , Column column)
        {
            int intMaxWidth;
            SizeF szfMeasure = SizeF.Empty;
            string strValue = column.Name;
            szfMeasure = MeasureStringSize(grPaint, strValue, null, false);
            // The width gets 5 minus 10% of the line height, plus 3 pixels, of margin: 20-pixel
            // lines add 6 pixels. The result is then held between the column width bounds.
            szfMeasure.Width += (5f - _intLineHeight * 0.1f);
            szfMeasure.Width += 3;
            intMaxWidth = (int)szfMeasure.Width;
            intMaxWidth = Math.Max(ColumnWidthCollection.MinColumnBound, intMaxWidth);
            intMaxWidth = Math.Min(ColumnWidthCollection.MaxColumnBound, intMaxWidth);
            return intMaxWidth;
        }
        
        private int MeasureCellWidth(
            Graphics grPaint
            , Column column
            , Row row)
        {
            int intMaxWidth = 0;
            SizeF szfMeasure = SizeF.Empty;
            object obValue = row[column];
            string strValue = string.Empty;
            if (obValue != null)
            {
                strValue = column.FormatValueForDisplay(obValue);
            }
            szfMeasure = MeasureStringSize(grPaint, strValue, null, column.AllowWrap ?? true);
            szfMeasure.Width += (5f - _intLineHeight * 0.1f);
            szfMeasure.Width += 3;
            intMaxWidth = (int)szfMeasure.Width;
            intMaxWidth = Math.Max(ColumnWidthCollection.MinColumnBound, intMaxWidth);
            intMaxWidth = Math.Min(ColumnWidthCollection.MaxColumnBound, intMaxWidth);
            return intMaxWidth;
        }

        /// <summary>
        /// Wrapping columns measure the text at the stored column width and round up to whole
        /// lines: 45 pixels of text with 20-pixel lines needs 3. Non-wrapping columns count the
        /// line breaks plus one. The result is held between 1 and 15 lines.
        /// </summary>
        private int MeasureCellLines(
            Graphics grPaint
            , Column column
            , Row row)
        {
            int intMaxLines = 1;
            SizeF szfMeasure = SizeF.Empty;
            object obValue = row[column];
            string strValue = string.Empty;
            if (obValue != null)
            {
                strValue = column.FormatValueForDisplay(obValue);
            }
            if (column.AllowWrap ?? true)
            {
                szfMeasure = MeasureStringSize(grPaint, strValue, _columnWidths[column], true);
                intMaxLines = (int)Math.Ceiling(szfMeasure.Height / _intLineHeight);
            }
            else
            {
                intMaxLines = strValue.CountBreaks() + 1;
            }
            intMaxLines = Math.Max(1, intMaxLines);
            intMaxLines = Math.Min(15, intMaxLines);
            return intMaxLines;
        }

        /// <summary>
        /// Returns SizeF.Empty for empty or overlong text. Otherwise it measures within the given
        /// width less 2 (or the maximum column width when none is given) and 1000 pixels of height,
        /// wrapping only when asked.
        /// </summary>
        private SizeF MeasureStringSize(Graphics grPaint, string strDraw, int? intWidth, bool bWrap)
        {
            if (string.IsNullOrEmpty(strDraw))
            {
                return SizeF.Empty;
            }
            if (strDraw.Length > MAX_STRING_SIZE)
            {
                return SizeF.Empty;
            }
            SizeF szfMeasure = SizeF.Empty;
            RectangleF rectMeasure;
            // Constraints are less 2 padding and maximums
            if (intWidth == null)
            {
                rectMeasure = new RectangleF(0, 0, ColumnWidthCollection.MaxColumnBound, 1000f);
            }
            else
            {
                rectMeasure = new RectangleF(0, 0, intWidth.Value - 2, 1000f);
            }
            szfMeasure = TextRenderer.MeasureText(
                grPaint
                , strDraw
                , Font
                , rectMeasure.Size.ToSize()
                , TextFormatFlags.ExpandTabs | TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding | (bWrap ? TextFormatFlags.WordBreak : TextFormatFlags.Default));
            return szfMeasure;
        }

        /// <summary>
        /// Pixel height of a row: its stored line count times the line height. For the row being
        /// edited it is the editor's height plus 1, so the row grows to fit the editor.
        /// </summary>
        private int GetRowHeight(int intRow)
        {
            if (_controlEditor != null
                && _cellEditing.Row == intRow)
            {
                return _controlEditor.Height + 1;
            }
            return _rowHeights[intRow] * _intLineHeight;
        }

        private int GetTotalHeight()
        {
            int intModifier = 0;
            if (_controlEditor != null)
            {
                intModifier = _controlEditor.Height + 1 - _rowHeights[_cellEditing.Row];
            }
            return _rowHeights.TotalLines * _intLineHeight + intModifier;
        }

        /// <summary>
        /// Pixel width of a column: the stored width, or the editor's width plus 1 for the column
        /// being edited.
        /// </summary>
        private int GetColumnWidth(int intColumn)
        {
            if (_controlEditor != null
                && _cellEditing.Column == intColumn)
            {
                return _controlEditor.Width + 1;
            }
            return _columnWidths[intColumn];
        }

        private bool ValidColumnIndex(int intClean)
        {
            return ((_viewSource != null) 
                && (intClean >= 0)
                && (intClean < _viewSource.Columns.Count));
        }

        /// <summary>
        /// Clamps an index into 0 to Count - 1. It returns -1 when there is no view, and 0 when the
        /// view has no columns, because Min gives -1 and Max then raises it to 0.
        /// </summary>
        private int CleanColumnIndex(int intClean)
        {
            int intTarget = -1;
            if (_viewSource != null)
            {
                intTarget = Math.Min(intClean, _viewSource.Columns.Count - 1);
                intTarget = Math.Max(intTarget, 0);
            }
            return intTarget;
        }
    
        private bool ValidRowIndex(int intClean)
        {
            return ((_viewSource != null) 
                && (intClean >= 0)
                && (intClean < _viewSource.Rows.Count));
        }

        /// <summary>
        /// Same clamping for rows: -1 with no view, and 0 when the view has no rows.
        /// </summary>
        private int CleanRowIndex(int intClean)
        {
            int intTarget = -1;
            if (_viewSource != null)
            {
                intTarget = Math.Min(intClean, _viewSource.Rows.Count - 1);
                intTarget = Math.Max(intTarget, 0);
            }
            return intTarget;
        }
        #endregion
    }
}
