using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.GridRender;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Interface;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Support;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Support.ColorScheme;

namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid;

/// <summary>
/// Mutable component state: the model, cell geometry, series sizing, color scheme, current cell, and editor,
/// plus the flags and scratch addresses that drag selection, drag fill, resize, and tooltips share.
/// </summary>
partial class TextGridControl
{
    #region Rendering Properties

    private IFastGridModel _model;

    private readonly IGridRenderer _renderer;

    // Grid arrange
    private DpiScale _dpiScale;
    private int _modelRowCount;
    private int _modelColumnCount;
    private int _firstVisibleColumnScrollableIndex;
    private int _firstVisibleRowScrollableIndex;
    private int _columnMeasureStart;

    private readonly SeriesSizesRow _rowSizes;
    private readonly SeriesSizesColumn _columnSizes;

    // cell size
    private int _columnHeaderLines;
    private double _columnHeaderHeight;
    private double _rowHeaderWidth;
    private GridScheme _gridColorScheme;
    private double _maxColumnWidthPerc = 0.95;
    private double _maxRowHeightPerc = 0.20;
    private double? _minColumnWidthOverride;
    #endregion

    #region Behavior Properties

    private readonly TextGridSelection _gridSelection;
    private bool _updatingSelection;

    private double _cellPaddingHorizontal = 3;
    private double _cellPaddingVertical = 1;
    private double _blockPadding = 2;
    private double _columnResizeThreshold = 2;

    private Cell _currentCell = Cell.Empty;
    private readonly List<ActiveRegion> _currentCellActiveRegions = [];
    private ActiveRegion _currentHoverRegion;

    private Point? _mouseCursorPoint;
    private bool _mouseOverCellIsTrimmed;
    private int? _mouseOverRow;
    private int? _mouseOverColumn;
    private int? _mouseOverRowHeader;
    private int? _mouseOverColumnHeader;
    private Cell _mouseOverCell = Cell.Empty;

    // Selection
    private Cell _dragStartCell = Cell.Empty;
    private Cell _shiftDragStartCell = Cell.Empty;
    private readonly DispatcherTimer _dragTimer;

    // Drag fill
    private bool _dragFillActive;
    private DragFillDirection _dragFillDirection = DragFillDirection.None;
    private CellSelection _dragFillSource;
    #endregion

    #region Control interface variables
    private Cell _inplaceEditorCell = Cell.Empty;

    private bool _inlineTextChanged;

    private bool _rowHeaderVisible = true;

    private bool _writingScrollBar;
    #endregion

    #region Resize and dbl click size columns

    private int? _resizingColumn;
    private Point? _resizingColumnOrigin;
    private double? _resizingColumnStartSize;
    private int? _lastResizingColumn;
    private DateTime _lastResizingColumnSet;

    private DateTime? _lastDblClickResize;

    // Columns measured for auto sizing and row line counting, around the first visible column.
    private const int ColumnMeasureRadius = 125;
    private const int ColumnMeasureWindow = 2 * ColumnMeasureRadius;
    /// <summary>
    /// Starts as 0..250 until the model extent is known.
    /// </summary>
    private int _columnMeasureEnd = ColumnMeasureWindow;
    #endregion

    #region Tool-tips

    private ToolTip _tooltip;
    private object _tooltipTarget;
    private string _tooltipText;
    private DispatcherTimer _tooltipTimer;
    #endregion

    // Invalidation batching
    private bool _isInvalidated;
    private int _invalidationCount;

    /// <summary>
    /// Coalesces invalidation and presentation work across a batch of changes.
    /// </summary>
    /// <remarks>
    /// Nested scopes are reference counted through the enclosing component. Presentation is raised once
    /// by the outermost scope close.
    /// </remarks>
    private sealed class InvalidationContext : IDisposable
    {
        private readonly TextGridControl _grid;

        /// <summary>
        /// Each scope increments the counter; disposing it decrements and may publish the redraw.
        /// </summary>
        internal InvalidationContext(TextGridControl grid)
        {
            _grid = grid;
            _grid.EnterInvalidation();
        }

        public void Dispose()
        {
            _grid.LeaveInvalidation();
        }
    }

    /// <summary>
    /// A clickable area inside a cell, with the parameter passed to the model command and an optional tooltip.
    /// </summary>
    public class ActiveRegion
    {
        public Rect Rect;
        public object CommandParameter;
        public string Tooltip;
    }

    /// <summary>Direction a drag fill extends the source block.</summary>
    private enum DragFillDirection
    {
        None,
        Left,
        Right,
        Up,
        Down,
    }
}
