/*
 * Holds the grid's geometry and behavior core: device-pixel sizes of headers, frozen bands and
 * scroll areas, scroll-bar ranges, point-to-cell mapping, column auto-sizing, row line counting,
 * the inline editor, selection, drag fill, keyboard motion and tooltips. Column widths live in
 * _columnSizes and row heights in _rowSizes. Layout changes end in PresentScroll, which sets
 * scroll-bar margins and ranges, clamps the scroll position and refreshes VisibleRange. Rows on
 * screen are display rows, and calls into the model convert them with RealToModel. Work is batched
 * in invalidation scopes so nested changes redraw once.
 */
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation;
using WelmeLio.Core.WPFGUI.FontManagment.Helper;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Interface;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Constant;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Events;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.GridRender;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Helper;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Support;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Support.ColorScheme;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.CellEditor;
using SelectionChangedEventArgs = WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Events.SelectionChangedEventArgs;

namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid;

/// <summary>
/// Grid geometry: size, fonts, metrics, model extents, series sizing, color scheme, and configuration.
/// </summary>
partial class TextGridControl
{
    #region System dimensions

    /// <summary>
    /// The DPI factors turn device-independent units into device pixels. The layout sizes below are
    /// in device pixels.
    /// </summary>
    private double DpiXKoef => _dpiScale.DpiScaleX;

    private double DpiYKoef => _dpiScale.DpiScaleY;

    /// <summary>
    /// The whole image in device pixels, including headers and frozen bands.
    /// </summary>
    private double GridAreaWidth => image.ActualWidth * DpiXKoef;

    private double GridAreaHeight => image.ActualHeight * DpiYKoef;

    /// <summary>
    /// The width left for scrolled columns. For example, a 1200-unit image at scale 1.25 is 1500
    /// px; minus a 60 px row header and 200 px of frozen columns, 1240 px remain.
    /// </summary>
    private double GridScrollAreaWidth => image.ActualWidth * DpiXKoef - RowHeaderWidth - FrozenWidth;

    private double GridScrollAreaHeight => image.ActualHeight * DpiYKoef - ColumnHeaderHeight - FrozenHeight;

    private double FrozenWidth => _columnSizes.FrozenSize;

    private double FrozenHeight => _rowSizes.FrozenSize;

    private int ColumnHeaderLines
    {
        get => _columnHeaderLines;
        // Header height follows the line count, so the setter recomputes it. For example, 2 lines
        // of 16 px with 1 px scaled vertical padding give 2·16 + 2 = 34.
        set
        {
            _columnHeaderLines = value;
            _columnHeaderHeight = CalculateRowHeight(_columnHeaderLines);
        }
    }

    private double ColumnHeaderHeight => _columnHeaderHeight;

    private double RowHeaderWidth
    {
        get => _rowHeaderWidth;
        set
        {
            _rowHeaderWidth = value;
        }
    }
    #endregion

    #region Display Options

    /// <summary>
    /// Line thickness and paddings are stored in device-independent units. They are scaled to whole
    /// device pixels with banker's rounding each time they are read.
    /// </summary>
    public double CellLineThicknessScaled => HorizontalPixelScaled(CellLineThickness);

    public double CellPaddingHorizontal
    {
        get => _cellPaddingHorizontal;
        set
        {
            // Setting the same value again returns before InvalidateView, so it causes no redraw.
            if (_cellPaddingHorizontal == value)
            {
                return;
            }

            _cellPaddingHorizontal = value;
            InvalidateView();
        }
    }
    public double CellPaddingVertical
    {
        get => _cellPaddingVertical;
        set
        {
            if (_cellPaddingVertical == value)
            {
                return;
            }

            _cellPaddingVertical = value;
            InvalidateView();
        }
    }
    public double CellPaddingVerticalScaled => VerticalPixelScaled(_cellPaddingVertical);

    public double BlockPaddingScaled => HorizontalPixelScaled(_blockPadding);

    private double CellLineThickness => 1;

    private double CellPaddingHorizontalScaled => HorizontalPixelScaled(_cellPaddingHorizontal);

    private double BlockPadding
    {
        get => _blockPadding;
        set
        {
            if (_blockPadding == value)
            {
                return;
            }

            _blockPadding = value;
            InvalidateView();
        }
    }

    private double ColumnResizeThreshold
    {
        get => _columnResizeThreshold;
        set
        {
            _columnResizeThreshold = value;
        }
    }

    private double ColumnResizeThresholdScaled => HorizontalPixelScaled(_columnResizeThreshold);

    /// <summary>
    /// The minimum column width is the override when one is set. Otherwise it is the series default
    /// width, which RebuildCellMetrics sets to one line's row height.
    /// </summary>
    private double MinColumnWidthScaled => HorizontalPixelScaled(_minColumnWidthOverride ?? _columnSizes.DefaultSize);

    private double? MinColumnWidthOverride
    {
        get => _minColumnWidthOverride;
        set => _minColumnWidthOverride = value;
    }
    public double MaxColumnWidthPerc
    {
        get => _maxColumnWidthPerc;
        set
        {
            // Clamped to 0.1..0.95 before the comparison, so 1.2 is stored as 0.95.
            value = Math.Max(0.1, value);
            value = Math.Min(0.95, value);

            if (_maxColumnWidthPerc == value)
            {
                return;
            }

            _maxColumnWidthPerc = value;
            // The maximum width is this share of the scroll area less the row header. For example,
            // (1240 − 60) × 0.5 = 590 px. Rows are remeasured only when trimming actually changed
            // a width.
            _columnSizes.MaxSize = (GridScrollAreaWidth - RowHeaderWidth) * _maxColumnWidthPerc;

            if (_columnSizes.TrimSizes() == 0)
            {
                return;
            }

            using (CreateInvalidationContext())
            {
                // Drop every cached row line count and measure again.
                _rowSizes.Clear();
                Grid_UpdateSize();
            }
        }
    }

    public double MaxRowHeightPerc
    {
        get => _maxRowHeightPerc;
        set
        {
            // Clamped to 0.05..0.5 before the comparison, so a value that clamps to the current
            // one changes nothing.
            value = Math.Max(0.05, value);
            value = Math.Min(0.5, value);

            if (_maxRowHeightPerc == value)
            {
                return;
            }

            _maxRowHeightPerc = value;
            using (CreateInvalidationContext())
            {
                // Clamping can change a row's line count, so drop the whole cache.
                _rowSizes.Clear();
                Grid_UpdateSize();
            }
        }
    }
    #endregion

    #region GUI control interface

    public bool SetColumnScroll(double columnPosition)
    {
        // Old and new offsets are both pixel-aligned before they are compared, so the result tells
        // whether the visible position moved.
        var val = _columnSizes.AlignToPixel(hscroll.Value);
        hscroll.Value = _columnSizes.AlignToPixel(columnPosition);
        return hscroll.Value != val;
    }
    public bool SetColumnScrollPercent(double scrollPositionPerc)
    {
        // Takes a fraction of the scroll range. For example, a range of 0..2000 with 0.25 gives an
        // offset of 500.
        return SetColumnScroll((hscroll.Maximum - hscroll.Minimum) * scrollPositionPerc);
    }
    public int GetTopRowVisible()
    {
        return _firstVisibleRowScrollableIndex;
    }
    public bool SetTopRowVisible(int topRow)
    {
        // Clamped to 0..rows−1. With no rows, the second clamp gives −1.
        topRow = Math.Max(0, topRow);
        topRow = Math.Min(_modelRowCount - 1, topRow);
        return EnsureRowVisible(topRow);
    }
    public int GetBottomRowVisible()
    {
        return _firstVisibleRowScrollableIndex + _rowSizes.VisibleRowCount;
    }
    public void UpdateColorScheme(GridScheme createScheme)
    {
        ColorScheme = createScheme;
    }

    public void ShowInlineColumnEditor()
    {
        ShowInlineColumnEditor(_currentCell.Column);
    }

    public void ShowInlineCellEditor(bool overWrite)
    {
        ShowInlineCellEditor(_currentCell, overWrite);
    }

    /// <summary>
    /// Text is committed only when saveCellValue is true and the text changed since the editor
    /// opened; otherwise the model is told to cancel. After a cell commit, a Return close moves the
    /// current cell down, and a Tab close moves it right with wrapping to the next row.
    /// </summary>
    public void HideInlineEditor(bool saveCellValue = true)
    {
        using (CreateInvalidationContext())
        {
            textEditor.Visibility = Visibility.Hidden;
            textEditor.editControl.ContextMenu = null;

            if (saveCellValue && _inlineTextChanged)
            {
                if (_inplaceEditorCell.IsColumnHead)
                {
                    CommitColumnEdit(_inplaceEditorCell.Column, textEditor.Value);
                }
                else if (_inplaceEditorCell.IsCell)
                {
                    CommitCellEdit(_inplaceEditorCell.Row, _inplaceEditorCell.Column, textEditor.Value);
                    if (textEditor.KeyClose == Key.Return)
                    {
                        MoveCurrentCell(_currentCell.Row + 1, _currentCell.Column, false);
                    }
                    else if (textEditor.KeyClose == Key.Tab)
                    {
                        MoveCurrentCell(_currentCell.Row, _currentCell.Column + 1, true);
                    }
                }

                _Invalidate();
            }
            else if (_inplaceEditorCell.IsColumnHead)
            {
                CancelColumnEdit(_inplaceEditorCell.Column);
            }
            else if (_inplaceEditorCell.IsCell)
            {
                CancelCellEdit(_inplaceEditorCell.Row, _inplaceEditorCell.Column);
            }

            // The editor cell and text are reset after either path. Keyboard focus then goes back
            // to the image so grid keys reach imageKeyDown.
            _inplaceEditorCell = Cell.Empty;
            textEditor.Value = string.Empty;
        }

        Keyboard.Focus(image);
    }

    public bool SetRowHeaderVisible(bool rowHeaderVisible)
    {
        // Returns whether the value changed. The RowHeaderVisible setter does the remeasuring.
        var rv = RowHeaderVisible != rowHeaderVisible;
        RowHeaderVisible = rowHeaderVisible;
        return rv;
    }
    public bool GetRowHeaderVisible()
    {
        return RowHeaderVisible;
    }

    public bool SetRowHeightMode(LineSizeMode lineSizeMode)
    {
        var val = LineResizeMode != lineSizeMode;
        LineResizeMode = lineSizeMode;
        return val;
    }
    public LineSizeMode GetRowHeightMode()
    {
        return LineResizeMode;
    }

    public bool SetColumnWidth(int column, double newColumnWidth)
    {
        // When SetColumnSize reports false, neither a redraw nor a model callback happens. The
        // width is passed by ref, and the value after the call is what the model receives.
        if (!_columnSizes.SetColumnSize(column, ref newColumnWidth))
        {
            return false;
        }

        using (CreateInvalidationContext())
        {
            OnColumnSizesChanged();
        }

        if (_model != null)
        {
            _model.ColumnWidthChanged(column, newColumnWidth);
        }

        return true;
    }
    public double GetColumnWidth(int column)
    {
        return _columnSizes.GetColumnSize(column);
    }
    public bool SetFontSizePoints(double newFontSize)
    {
        // Points are converted with a fixed base of 96 per inch, independent of the monitor's DPI,
        // before the pixel setter runs.
        return SetFontSize(FontInfoHelper.PointsToPixels(newFontSize, 96));
    }

    public double GetFontSizePoints()
    {
        return FontInfoHelper.PixelsToPoints(CellFontSize, 96);
    }

    public bool SetFontSize(double newFontSize)
    {
        // Sizes below 6 are raised to 6, so 4 becomes 6. Setting CellFontSize triggers
        // RebuildCellMetrics through its property callback.
        newFontSize = Math.Max(newFontSize, 6);
        if (newFontSize == CellFontSize)
        {
            return false;
        }

        CellFontSize = newFontSize;
        return true;
    }
    public double GetFontSize()
    {
        return CellFontSize;
    }

    public bool SetMaxColumnWidthPerc(double maxWidthPerc)
    {
        // Uses the same clamp as the property, so the equality check sees the value that would
        // actually be stored.
        maxWidthPerc = Math.Max(0.1, maxWidthPerc);
        maxWidthPerc = Math.Min(0.95, maxWidthPerc);
        if (maxWidthPerc == MaxColumnWidthPerc)
        {
            return false;
        }

        MaxColumnWidthPerc = maxWidthPerc;
        return true;
    }
    public double GetMaxColumnWidthPerc()
    {
        return MaxColumnWidthPerc;
    }
    public bool SetMaxRowHeightPerc(double maxHeightPerc)
    {
        maxHeightPerc = Math.Max(0.05, maxHeightPerc);
        maxHeightPerc = Math.Min(0.5, maxHeightPerc);

        if (maxHeightPerc == MaxRowHeightPerc)
        {
            return false;
        }

        MaxRowHeightPerc = maxHeightPerc;
        return true;
    }
    public double GetMaxRowHeightPerc()
    {
        return MaxRowHeightPerc;
    }

    /// <summary>
    /// Redraws every visible cell.
    /// </summary>
    public void InvalidateAll()
    {
        InvalidateView();
    }

    /// <summary>
    /// The model was replaced or its extent changed, so header and row geometry are measured again.
    /// </summary>
    public void NotifyRefresh()
    {
        // The extent is read first because the measure window, header measuring and row series all
        // use the counts. Columns are auto-sized before the row cache is cleared and rebuilt,
        // because wrap-mode line counts read column widths.
        ReadModelExtent();
        using (CreateInvalidationContext())
        {
            UpdateColumnMeasureRanges();
            RecalculateColumnHeight();
            RecalculateHeaderSize();
            UpdateColumnSeries();
            AutoSizeAll(false);
            _rowSizes.Clear();
            UpdateRowSeries();
            PresentScroll();
        }
    }
    public void NotifyAddedRows()
    {
        // Only the row count is reread; column state and widths stay as they are.
        _modelRowCount = _model == null ? 0 : _model.RowCount;
        using (CreateInvalidationContext())
        {
            RecalculateHeaderSize();
            _rowSizes.Clear();
            UpdateRowSeries();
            PresentScroll();
        }
    }

    public void NotifyColumnArrangeChanged()
    {
        using (CreateInvalidationContext())
        {
            UpdateColumnSeries();
            RecalculateColumnHeight();
            PresentScroll();
        }
    }

    public void NotifyRowArrangeChanged()
    {
        using (CreateInvalidationContext())
        {
            UpdateRowSeries();
            PresentScroll();
        }
    }

    public void AutoSizeVisibleColumns(bool allColumns)
    {
        if (AutoSizeAll(allColumns) == 0)
        {
            return;
        }

        using (CreateInvalidationContext())
        {
            OnColumnSizesChanged();
        }
    }

    public bool ManualSizeAllColumns(Dictionary<uint, double> columnSizes)
    {
        var count = 0;
        // Each pair yielded by SetColumnSizes is reported to the model and counted. An empty
        // result skips the redraw and returns false.
        foreach (var (column, size) in _columnSizes.SetColumnSizes(columnSizes))
        {
            if (_model != null)
            {
                _model.ColumnWidthChanged(column, size);
            }

            ++count;
        }

        if (count == 0)
        {
            return false;
        }

        using (CreateInvalidationContext())
        {
            OnColumnSizesChanged();
        }

        return true;
    }
    /// <summary>
    /// Mode None keeps row sizes as last measured.
    /// </summary>
    public void AutoSizeVisibleRows()
    {
        // In None mode the method returns before clearing the cache.
        if (LineResizeMode == LineSizeMode.None)
        {
            return;
        }
        using (CreateInvalidationContext())
        {
            _rowSizes.Clear();
            UpdateRowSeries();
            PresentScroll();
        }
    }

    public void ScrollModelIntoView(Cell cell)
    {
        // The address arrives with a model row and is converted to a display row before scrolling.
        ScrollIntoView(ModelToReal(cell));
    }
    #endregion

    #region GUI control helper methods

    public Rect GetGridHeaderRect()
    {
        // Each rect adds one scaled line thickness to width and height, so the rect also covers
        // its trailing grid line.
        return new Rect(new Point(0, 0), new Size(RowHeaderWidth + CellLineThicknessScaled, ColumnHeaderHeight + CellLineThicknessScaled));
    }
    public Rect GetRowHeaderRect(int row)
    {
        // The top comes from GetRowTop, so frozen rows and scrolled rows both resolve to their
        // on-screen y.
        return new Rect(new Point(0, GetRowTop(row)), new Size(RowHeaderWidth + CellLineThicknessScaled, _rowSizes.GetSizeByRealIndex(row) + CellLineThicknessScaled));
    }
    public Rect GetColumnHeaderRect(int column)
    {
        return new Rect(new Point(GetColumnLeft(column), 0), new Size(_columnSizes.GetColumnSize(column) + CellLineThicknessScaled, ColumnHeaderHeight + CellLineThicknessScaled));
    }

    public Rect GetCellRect(int row, int column)
    {
        return new Rect(new Point(GetColumnLeft(column), GetRowTop(row)), new Size(_columnSizes.GetColumnSize(column) + CellLineThicknessScaled, _rowSizes.GetSizeByRealIndex(row) + CellLineThicknessScaled));
    }

    public Rect GetContentRect(Rect rect)
    {
        return SKHelper.GrowSymmetrical(rect, -CellPaddingHorizontalScaled, -CellPaddingVerticalScaled);
    }
    #endregion

    #region Grid->Control Arrange

    /// <summary>
    /// Counts the scrollable columns that fit from the current offset. Frozen columns are not
    /// included.
    /// </summary>
    public int VisibleColumnCount => _columnSizes.GetVisibleScrollableCount(hscroll.Value, GridScrollAreaWidth);
    public int VisibleRowCount => _rowSizes.VisibleRowCount;
    #endregion

    #region Series sizing

    public SeriesSizesColumn ColumnSizes => _columnSizes;
    public SeriesSizesRow RowSizes => _rowSizes;

    private void RebuildCellMetrics(bool arrange)
    {
        // Returns early until the renderer and both series exist. Otherwise it clears the renderer
        // caches and copies the cell font to the editor before measuring anything.
        if (_renderer == null || _columnSizes == null || _rowSizes == null)
        {
            return;
        }

        _renderer.ClearCaches();
        CellEditor_UpdateFont();

        // The default column width equals one line's row height unless an override is set. For
        // example, 16 px lines with 1 px padding give 16 + 2 = 18.
        _columnSizes.DefaultSize = _minColumnWidthOverride ?? CalculateRowHeight(1);
        RecalculateColumnHeight();
        RecalculateHeaderSize();
        _rowSizes.Clear();

        // With arrange false, only the measure callbacks are reattached. CurrentScale runs
        // Grid_UpdateSize after this call to rebuild rows and scroll bars.
        if (!arrange)
        {
            SyncLineCounts();
            return;
        }

        UpdateRowSeries();
        PresentScroll();
    }

    private void OnLineSizeModeChanged()
    {
        if (_rowSizes == null || _renderer == null)
        {
            return;
        }

        using (CreateInvalidationContext())
        {
            _rowSizes.Clear();
            UpdateRowSeries();
            PresentScroll();
        }
    }

    private void RecalculateColumnHeight()
    {
        if (_model == null)
        {
            return;
        }

        // The header line count is the most that any column needs at the maximum width. It starts
        // at 1 and is capped at 5, and every model column is measured, not only the measure
        // window.
        var columnHeaderLines = 1;
        for (var column = 0; column < _modelColumnCount; column++)
        {
            var columnPresenter = _model.GetColumnHeader(this, column, CellState.Measurement);
            columnHeaderLines = Math.Max(columnHeaderLines, _renderer.GetCellContentLines(columnPresenter, _columnSizes.MaxSize));
        }

        ColumnHeaderLines = Math.Min(columnHeaderLines, 5);
    }

    private void RecalculateHeaderSize()
    {
        if (_model == null)
        {
            return;
        }

        if (!RowHeaderVisible)
        {
            RowHeaderWidth = 0;
            return;
        }

        // The row header takes the wider of the row-header content (index −1) and the corner
        // header, plus padding on both sides. A hidden row header takes no width.
        var cellPadding = 2 * CellPaddingHorizontalScaled;
        var rowHeaderPresenter = _model.GetRowHeader(this, -1, CellState.Measurement);
        var rowHeaderWidth = _renderer.GetCellContentWidth(rowHeaderPresenter, _columnSizes.MaxSize) + cellPadding;

        var gridHeaderPresenter = _model.GetGridHeader(this, CellState.Measurement);
        var gridHeaderWidth = _renderer.GetCellContentWidth(gridHeaderPresenter, _columnSizes.MaxSize) + cellPadding;

        RowHeaderWidth = Math.Max(rowHeaderWidth, gridHeaderWidth);
    }

    private double CalculateRowHeight(int lineCount)
    {
        // For example, 3 lines of 16 px with 1 px scaled vertical padding give 48 + 2 = 50.
        return _renderer.SingleLineHeight * lineCount + (CellPaddingVerticalScaled * 2.0);
    }

    private void ReadModelExtent()
    {
        // The counts are reset to zero first, so a missing model leaves an empty grid.
        _modelRowCount = 0;
        _modelColumnCount = 0;
        if (_model == null)
        {
            return;
        }

        _modelRowCount = _model.RowCount;
        _modelColumnCount = _model.ColumnCount;
    }

    private void UpdateColumnSeries()
    {
        // The column series is synced to the column count, with a factory for header presenters.
        // Frozen columns are then limited by GridAreaWidth less three row-header widths.
        _columnSizes.SyncColumns(_modelColumnCount, column =>
            _model.GetColumnHeader(this, column, CellState.Measurement));

        if (_model == null)
        {
            return;
        }

        _columnSizes.FrozenIndex = _model.GetFrozenColumns();
        _columnSizes.CheckFrozenSize(GridAreaWidth - (RowHeaderWidth * 3));
    }

    private void UpdateRowSeries()
    {
        // Frozen rows may take at most half the grid height less the column header. The mutable
        // index is then built from the first visible row, with the per-row height share as the
        // cap.
        _rowSizes.TotalRowCount = _modelRowCount;
        if (_model != null)
        {
            _rowSizes.SetFrozenRow(_model.GetFrozenRows());
            _rowSizes.CheckFrozenSize((GridAreaHeight / 2) - ColumnHeaderHeight);
        }
        _rowSizes.BuildMutableIndex(FirstVisibleRowScrollableIndex, GridScrollAreaHeight, _maxRowHeightPerc);
        SyncLineCounts();
    }
    private void SyncLineCounts()
    {
        if (_rowSizes == null || _renderer == null)
        {
            return;
        }

        // Sets renderer drawing and row measuring per mode. Single draws one line, Multi counts
        // explicit lines without wrapping, and Wrap also word-wraps; the line limit comes from the
        // row series. Any other mode leaves the settings unchanged.
        switch (LineResizeMode)
        {
            case LineSizeMode.Single:
                _renderer.DrawWrapped = false;
                _renderer.DrawMaxLines = 1;
                _rowSizes.MeasureRowLines = MeasureRowHeight_Single;
                return;
            case LineSizeMode.Multi:
                _renderer.DrawWrapped = false;
                _renderer.DrawMaxLines = _rowSizes.MaxLineCount;
                _rowSizes.MeasureRowLines = MeasureRowHeight_Lines;
                return;
            case LineSizeMode.Wrap:
                _renderer.DrawWrapped = true;
                _renderer.DrawMaxLines = _rowSizes.MaxLineCount;
                _rowSizes.MeasureRowLines = MeasureRowHeight_Wrap;
                return;
            default:
                return;
        }
    }

    private void Grid_UpdateSize()
    {
        // Widths are trimmed to the new minimum and maximum before frozen limits are checked. The
        // row index is rebuilt for the new height before the scroll bars are presented.
        _columnSizes.MinSize = MinColumnWidthScaled;
        _columnSizes.MaxSize = (GridScrollAreaWidth - RowHeaderWidth) * _maxColumnWidthPerc;
        _columnSizes.TrimSizes();

        _columnSizes.CheckFrozenSize(GridAreaWidth - RowHeaderWidth * 3);

        _rowSizes.CheckFrozenSize((GridAreaHeight / 2) - ColumnHeaderHeight);

        _rowSizes.BuildMutableIndex(FirstVisibleRowScrollableIndex, GridScrollAreaHeight, _maxRowHeightPerc);
        SyncLineCounts();
        PresentScroll();
    }

    /// <summary>
    /// A column width changed, so cached row line counts are dropped and the scroll presentation is refreshed.
    /// </summary>
    private void OnColumnSizesChanged()
    {
        _rowSizes.Clear();
        PresentScroll();
    }

    private void PresentScroll()
    {
        // Margins and ranges come first because FixScrollPosition clamps against the new maximum.
        // VisibleRange is then computed from the corrected position, and finally the view is
        // redrawn.
        Scrollbar_UpdateMargin();
        Scrollbars_UpdateRanges();
        FixScrollPosition();
        UpdateVisibleRange();
        InvalidateView();
    }
    private void Scrollbar_UpdateMargin()
    {
        // The margins move the scroll bars past headers and frozen bands. Pixel sizes are divided
        // by the scale to get WPF units, so 60 px at 1.5 is 40.
        vscroll.Margin = new Thickness()
        {
            Top = (ColumnHeaderHeight + FrozenHeight) / DpiYKoef,
            Bottom = 0,
            Left = 0,
            Right = 0
        };

        hscroll.Margin = new Thickness()
        {
            Left = (RowHeaderWidth + FrozenWidth) / DpiXKoef,
            Right = 0,
            Top = 0,
            Bottom = 0
        };
    }

    private void Scrollbars_UpdateRanges()
    {
        // The horizontal range is in pixels and ends half a default column past the last column. A
        // small step is a twentieth of the area and a large step half of it, so 1000 px gives 50
        // and 500. An area of zero or less zeroes every setting.
        var areaSize = GridScrollAreaWidth;
        if (areaSize > 0)
        {
            hscroll.Minimum = 0;
            hscroll.Maximum = (_columnSizes.MutableSize - areaSize) + _columnSizes.DefaultSize / 2;
            hscroll.ViewportSize = areaSize;
            hscroll.SmallChange = areaSize / 20;
            hscroll.LargeChange = areaSize / 2;
        }
        else
        {
            hscroll.Minimum = 0;
            hscroll.Maximum = 0;
            hscroll.ViewportSize = 0;
            hscroll.SmallChange = 0;
            hscroll.LargeChange = 0;
        }

        // The vertical range counts scrollable rows, one unit per row. A page step leaves one row
        // of overlap and is at least 1.
        vscroll.Minimum = 0;
        vscroll.Maximum = _rowSizes.ScrollCount - 1;
        vscroll.ViewportSize = _rowSizes.VisibleRowCount;
        vscroll.SmallChange = 1;
        vscroll.LargeChange = Math.Max(1, _rowSizes.VisibleRowCount - 1);
    }

    private void FixScrollPosition()
    {
        // When rows were removed and the first visible row now lies past the maximum, it is pulled
        // back and the row series is rebuilt from there.
        if (FirstVisibleRowScrollableIndex > vscroll.Maximum)
        {
            FirstVisibleRowScrollableIndex = (int)vscroll.Maximum;
            UpdateRowSeries();
        }

        // The first scrollable column is recomputed from the current offset past the frozen band.
        var firstCol = _columnSizes.GetIndexFromPosition(_columnSizes.FrozenSize + hscroll.Value);
        if (_firstVisibleColumnScrollableIndex != firstCol)
        {
            FirstVisibleColumnScrollableIndex = firstCol;
        }

        // The current cell and the selection are clipped to the current extent before the row
        // offset is written back to the bar.
        CheckSelectionBounds(_modelColumnCount, _modelRowCount);
        WriteVerticalScroll(FirstVisibleRowScrollableIndex);
    }
    private void WriteVerticalScroll(int row)
    {
        if (vscroll.Value == row)
        {
            return;
        }

        // The guard flag is reset in finally, so an exception while setting Value cannot leave
        // vscroll_Scroll ignoring input.
        _writingScrollBar = true;
        try
        {
            vscroll.Value = row;
        }
        finally
        {
            _writingScrollBar = false;
        }
    }

    /// <summary>Reports the horizontal offset back to the model.</summary>
    private void NotifyColumnScroll()
    {
        if (_model == null)
        {
            return;
        }
        var position = _columnSizes.AlignToPixel(hscroll.Value);
        var extent = _columnSizes.AlignToPixel(hscroll.Maximum - hscroll.Minimum);
        // An extent under one scaled pixel reports a ratio of 1 instead of dividing by a range
        // near zero. Otherwise the ratio is position over extent, so 500 of 2000 gives 0.25.
        if (Math.Abs(extent) >= _columnSizes.ScaleX)
        {
            _model.ColumnScrollChanged(position, position / extent);
        }
        else
        {
            _model.ColumnScrollChanged(position, 1);
        }
    }

    #endregion

    #region Scrolling

    private bool EnsureRowVisible(int row)
    {
        // Returns false without work when the row is already first. Otherwise the setter notifies
        // the model, the row series is rebuilt from the new top, and the scroll bars are
        // presented.
        if (_firstVisibleRowScrollableIndex == row)
        {
            return false;
        }

        FirstVisibleRowScrollableIndex = row;
        UpdateRowSeries();
        PresentScroll();
        return true;
    }
    private bool EnsureColumnVisible(int column)
    {
        // Frozen columns are always shown, so they never cause scrolling.
        if (column < _columnSizes.FrozenCount)
        {
            return false;
        }
        var scrollDelta = _columnSizes.GetScrollDelta(column, hscroll.Value, GridScrollAreaWidth);
        // A null or zero delta means the column is already visible.
        if (scrollDelta == null || scrollDelta == 0)
        {
            return false;
        }

        hscroll.Value += scrollDelta.Value;
        return true;
    }

    private void ScrollIntoView(Cell cell)
    {
        // Column headers and the corner have no row to scroll to, and row −1 is treated as row 0.
        // Frozen rows need no scrolling. Other rows are turned into scrollable indexes by
        // subtracting FrozenCount before ScrollInView picks the new first row.
        if (!cell.IsColumnHead && !cell.IsTableHead)
        {
            var row = Math.Max(cell.Row, 0);
            if (row >= _rowSizes.FrozenCount)
            {
                row = _rowSizes.ScrollInView(FirstVisibleRowScrollableIndex, row - _rowSizes.FrozenCount, GridScrollAreaHeight);
                EnsureRowVisible(row);
            }
        }

        if (!cell.IsRowHead && !cell.IsTableHead && cell.Column >= _columnSizes.FrozenCount)
        {
            EnsureColumnVisible(cell.Column);
        }

        // Writes the row offset to the bar through the guarded write, so vscroll_Scroll does not
        // run EnsureRowVisible again.
        WriteVerticalScroll(FirstVisibleRowScrollableIndex);
    }
    #endregion

    #region Screen Metrics to grid Position

    private void UpdateVisibleRange()
    {
        // For example, first row 10 with 25 visible rows gives rows 10..34.
        VisibleRange = new CellRect(_firstVisibleRowScrollableIndex,
            _firstVisibleRowScrollableIndex + VisibleRowCount - 1,
            _firstVisibleColumnScrollableIndex,
            _firstVisibleColumnScrollableIndex + VisibleColumnCount - 1);
    }

    private void UpdateColumnMeasureRanges()
    {
        // The window holds ColumnMeasureWindow (250) columns, starting ColumnMeasureRadius (125)
        // before the first visible column, and is shifted back when it runs past the end. For
        // example, first visible 200 of 300 columns gives 75..325, then an end of 300 and a start
        // of 50.
        _columnMeasureStart = Math.Max(0, _firstVisibleColumnScrollableIndex - ColumnMeasureRadius);
        _columnMeasureEnd = Math.Min(_columnMeasureStart + ColumnMeasureWindow, _modelColumnCount);
        _columnMeasureStart = Math.Max(0, _columnMeasureEnd - ColumnMeasureWindow);
    }

    private double GetRowTop(int row)
    {
        // Row −1, the header band, is at 0. Frozen rows are placed below the header. Scrolled rows
        // are summed from the first visible row below the header and the frozen band.
        if (row < 0)
        {
            return 0;
        }
        if (row < _rowSizes.FrozenCount)
        {
            return _rowSizes.GetFrozenPosition(row) + ColumnHeaderHeight;
        }
        return _rowSizes.GetSizeSum(FirstVisibleRowScrollableIndex, row - _rowSizes.FrozenCount) + ColumnHeaderHeight + FrozenHeight;
    }

    private bool IsRowInView(int row)
    {
        // Rows hidden above the first scrolled row, and rows starting below the grid bottom, count
        // as out of view.
        if (row < 0 || row >= _modelRowCount)
        {
            return false;
        }
        if (row < _rowSizes.FrozenCount)
        {
            return true;
        }
        if (row < FirstVisibleRowScrollableIndex + _rowSizes.FrozenCount)
        {
            return false;
        }
        return GetRowTop(row) < GridAreaHeight;
    }
    private double GetColumnLeft(int column)
    {
        if (column < _columnSizes.FrozenCount)
        {
            return _columnSizes.GetColumnPosition(column) + RowHeaderWidth;
        }
        // Frozen columns ignore the horizontal offset; scrolled columns shift left by it.
        return _columnSizes.GetColumnPosition(column) + RowHeaderWidth - hscroll.Value;
    }

    private Rect GetCellEditFrame(int row, int column)
    {
        // The edit frame grows the cell by three line thicknesses on each side. At scale 1.25 the
        // thickness is 1.25, so left moves 3.75 left, width grows by 7.5, and top is also lifted
        // by the 0.25 offsize.
        var lineThickness = CellLineThickness * _dpiScale.DpiScaleX;
        var offsize = lineThickness - CellLineThickness;

        const float offCoeff = 3f;

        var left = Math.Floor(GetColumnLeft(column));
        var width = _columnSizes.GetColumnSize(column) + lineThickness;
        var top = Math.Floor(GetRowTop(row) - offsize);
        var height = _rowSizes.GetSizeByRealIndex(row) + lineThickness;

        left -= (lineThickness * offCoeff);
        width += lineThickness * (offCoeff * 2);

        top -= lineThickness * offCoeff;
        height += lineThickness * (offCoeff * 2);
        return new Rect(new Point(left, top), new Size(width, height));
    }

    // Column border under the point in the header band, or -1.
    private int GetResizingColumn(Point pt)
    {
        // Resizing is only possible in the column header band.
        if (pt.Y > ColumnHeaderHeight)
        {
            return -1;
        }

        var frozenWidth = FrozenWidth;
        var threshold = ColumnResizeThresholdScaled;
        var x = pt.X - RowHeaderWidth;

        // Inside the frozen band plus the threshold, positions are measured without the scroll
        // offset. Further right, hscroll.Value is added before the column lookup.
        if (x <= frozenWidth + threshold)
        {
            if (x >= frozenWidth - threshold && x <= frozenWidth - threshold)
            {
                return _columnSizes.FrozenCount - 1;
            }
            var prevIndex = _columnSizes.GetIndexFromPosition(x);
            var prevBegin = _columnSizes.GetColumnPosition(prevIndex) + RowHeaderWidth;
            return ColumnEdgeIndex(pt.X, prevIndex, prevBegin, threshold);
        }

        var fx = hscroll.Value;
        var index = _columnSizes.GetIndexFromPosition(x + fx);
        var begin = _columnSizes.GetColumnPosition(index) + RowHeaderWidth - fx;
        return ColumnEdgeIndex(pt.X, index, begin, threshold);
    }

    private int ColumnEdgeIndex(double x, int index, double begin, double threshold)
    {
        // Near a column's start edge the result is the previous index, the left neighbor's right
        // edge; near its end edge the result is the column itself. For example, with threshold 2
        // and column 3 spanning 100..180, x 99 gives 2, x 181 gives 3, and x 140 gives −1.
        var end = begin + _columnSizes.GetColumnSize(index);
        if (x >= begin - threshold && x <= begin + threshold)
        {
            return index - 1;
        }
        if (x >= end - threshold && x <= end + threshold)
        {
            return index;
        }
        return -1;
    }

    private int GetRowSeriesIndexOnPosition(double position, double headerSize, SeriesSizesRow series, int firstVisible)
    {
        // Positions in the header band give −1, the header row. Frozen rows are looked up
        // directly; other positions are offset by the first visible row's position and then
        // shifted by FrozenCount.
        if (position <= headerSize)
        {
            return -1;
        }

        var frozenSize = series.FrozenSize;
        if (position <= headerSize + frozenSize)
        {
            return series.GetFrozenIndexOnPosition(position - headerSize);
        }
        return series.GetIndexOnPosition(position - headerSize - frozenSize + series.GetPositionByIndex(firstVisible)) + series.FrozenCount;
    }

    private int GetColumnSeriesIndexOnPosition(double position, double headerSize, SeriesSizesColumn series)
    {
        if (position <= headerSize)
        {
            return -1;
        }

        var frozenSize = series.FrozenSize;
        if (position <= headerSize + frozenSize)
        {
            // The position is rounded before lookup so that fractional device pixels map
            // consistently.
            return series.GetIndexFromPosition(Math.Round(position - headerSize));
        }
        return series.GetIndexFromPosition(Math.Round(position - headerSize + hscroll.Value));
    }

    private Cell GetCellAddress(Point pt)
    {
        // The checks run in order: no columns or a negative point gives Empty, the corner gives
        // TableHead, and a point past the scroll areas gives Empty. An index of −1 is allowed and
        // means a header.
        if (_modelColumnCount == 0)
        {
            return Cell.Empty;
        }
        if (pt.X < 0 || pt.Y < 0)
        {
            return Cell.Empty;
        }
        if (pt.X <= RowHeaderWidth && pt.Y < ColumnHeaderHeight)
        {
            return Cell.TableHead;
        }
        if (pt.X >= GridScrollAreaWidth + RowHeaderWidth + FrozenWidth)
        {
            return Cell.Empty;
        }
        if (pt.Y >= GridScrollAreaHeight + ColumnHeaderHeight + FrozenHeight)
        {
            return Cell.Empty;
        }

        var row = GetRowSeriesIndexOnPosition(pt.Y, ColumnHeaderHeight, _rowSizes, FirstVisibleRowScrollableIndex);

        var col = GetColumnSeriesIndexOnPosition(pt.X, RowHeaderWidth, _columnSizes);

        if (col < -1 || col >= _modelColumnCount || row < -1 || row >= _modelRowCount)
        {
            return Cell.Empty;
        }

        return new Cell(col, row);
    }

    private Cell GetCellAddressUnbounded(Point pt)
    {
        // Skips the area and range checks, so the drag timer can resolve a pointer that is outside
        // the grid.
        if (_modelColumnCount == 0)
        {
            return Cell.Empty;
        }

        var row = GetRowSeriesIndexOnPosition(pt.Y, ColumnHeaderHeight, _rowSizes, FirstVisibleRowScrollableIndex);
        var col = GetColumnSeriesIndexOnPosition(pt.X, RowHeaderWidth, _columnSizes);
        return new Cell(col, row);
    }
    private Point ScaleToDevice(Point point)
    {
        // Point is a struct, so the parameter is scaled in place and returned without touching the
        // caller's value.
        point.X *= DpiXKoef;
        point.Y *= DpiYKoef;
        return point;
    }
    private Cell RealToModel(Cell address)
    {
        // Only rows are mapped; column indexes are the same in both spaces.
        return new Cell(address.Column, _rowSizes.RealToModel(address.Row));
    }

    private Cell ModelToReal(Cell address)
    {
        return new Cell(address.Column, _rowSizes.ModelToReal(address.Row));
    }
    #endregion

    #region Auto sizing

    private int AutoSizeColumns(int colStart, int colEnd)
    {
        if (_model == null)
        {
            return 0;
        }

        var modified = 0;
        var maxWidth = _columnSizes.MaxSize;
        GetAutoSizeWindow(out var rowFirst, out var rowCount);
        // The request is limited to the measure window. For example, columns 0..400 with a window
        // of 50..300 measure 50..299.
        colStart = Math.Max(colStart, _columnMeasureStart);
        colEnd = Math.Min(colEnd, _columnMeasureEnd - 1);
        for (var col = colStart; col <= colEnd; col++)
        {
            var measure = MeasureColumnWidth(col, rowFirst, rowCount, maxWidth);
            if (_columnSizes.SetColumnSize(col, ref measure))
            {
                _model.ColumnWidthChanged(col, measure);
                ++modified;
            }
        }

        return modified;
    }

    private int AutoSizeAll(bool allColumns)
    {
        if (_model == null)
        {
            return 0;
        }

        var modified = 0;
        var maxWidth = _columnSizes.MaxSize;
        GetAutoSizeWindow(out var rowFirst, out var rowCount);
        for (var col = _columnMeasureStart; col < _columnMeasureEnd; col++)
        {
            var set = false;
            var val = 0.0;
            // With allColumns false, only columns without an explicit size are measured; the
            // others are only checked against the maximum width. Each width that changed is
            // reported to the model.
            if (allColumns || !_columnSizes.ColumnSizeSet(col))
            {
                val = MeasureColumnWidth(col, rowFirst, rowCount, maxWidth);
                set = _columnSizes.SetColumnSize(col, ref val);
            }
            else
            {
                set = _columnSizes.CheckColumnSize(col, maxWidth, ref val);
            }

            if (set)
            {
                _model.ColumnWidthChanged(col, val);
                ++modified;
            }
        }

        return modified;
    }

    /// <summary> One screenful of rows starting at the first scrolled row. </summary>
    private void GetAutoSizeWindow(out int rowFirst, out int rowCount)
    {
        // The value returned as rowCount is used as an exclusive end row. For example, first
        // scrolled row 10 with 2 frozen rows gives rowFirst 12; with 30 single-line rows and 100
        // model rows the end is 42, so rows 12..41 are measured.
        var rowCountSingle = _rowSizes.VisibleRowCountSingle;
        rowFirst = FirstVisibleRowScrollableIndex + _rowSizes.FrozenCount;
        rowCount = Math.Min(rowFirst + rowCountSingle, _modelRowCount);
    }

    private double MeasureColumnWidth(int column, int rowFirst, int rowCount, double maxColumnWidth)
    {
        var headerPresenter = _model.GetColumnHeader(this, column, CellState.Measurement);
        var cellPadding = 2 * CellPaddingHorizontalScaled;
        // The header width is the starting value, and any wider body cell replaces it. Horizontal
        // padding on both sides is added to each measurement.
        var headerWidth = _renderer.GetCellContentWidth(headerPresenter, maxColumnWidth, 5) + cellPadding;
        var measured = headerWidth;

        for (var row = rowFirst; row < rowCount; row++)
        {
            var cellPresenter = _model.GetCell(this, row, column, CellState.Measurement);
            var width = _renderer.GetCellContentWidth(cellPresenter, maxColumnWidth) + cellPadding;
            if (width > measured)
            {
                measured = width;
            }
        }

        return measured;
    }
    /// <summary>Line count for a row in single mode.</summary>
    private int MeasureRowHeight_Single(int row, int maxLines)
    {
        return 1;
    }

    /// <summary>Line count for a row in multi mode.</summary>
    private int MeasureRowHeight_Lines(int row, int maxLines)
    {
        if (_model == null)
        {
            return 1;
        }
        var lineCount = 1;
        // In Multi mode the row's line count is the most lines any column in the measure window
        // needs at the maximum width, and at least 1.
        for (var col = _columnMeasureStart; col < _columnMeasureEnd; col++)
        {
            var cell = _model.GetCell(this, row, col, CellState.Measurement);
            lineCount = Math.Max(lineCount, _renderer.GetCellContentLines(cell, _columnSizes.MaxSize));
        }

        return lineCount;
    }

    /// <summary>Line count including word wrap for a row in wrap mode.</summary>
    private int MeasureRowHeight_Wrap(int row, int maxLines)
    {
        if (_model == null)
        {
            return 1;
        }
        var lineCount = 1;
        for (var col = _columnMeasureStart; col < _columnMeasureEnd; col++)
        {
            var cell = _model.GetCell(this, row, col, CellState.Measurement);
            // The wrap width is the column width less padding on both sides, so narrower columns
            // produce more lines.
            var columnWidth = _columnSizes.GetColumnSize(col) - 2 * CellPaddingHorizontalScaled;
            lineCount = Math.Max(lineCount, _renderer.GetCellContentLineCount(cell, columnWidth, maxLines));
        }

        return lineCount;
    }

    #endregion

    #region Inplace-editor

    private void ShowInlineColumnEditor(int column, string textValueOverride = null)
    {
        OpenInlineEditor(Cell.ColumnCell(column), true, textValueOverride, true);
    }

    private void ShowInlineCellEditor(Cell cell, bool overWrite, string textValueOverride = null)
    {
        if (!cell.IsCell)
        {
            return;
        }

        OpenInlineEditor(cell, overWrite, textValueOverride, false);
    }

    private void OpenInlineEditor(Cell cell, bool overWrite, string textValueOverride, bool columnEdit)
    {
        // A read-only grid never opens the editor.
        if (IsReadOnly)
        {
            return;
        }

        var editValue = columnEdit
            ? BeginColumnEdit(cell.Column)
            : BeginCellEdit(cell.Row, cell.Column);
        // A null from the Begin method means the model refused the edit or the index was out of
        // range, so nothing opens.
        if (editValue == null)
        {
            return;
        }

        // Overwrite mode is used only when it was requested and no seed text was given; typed text
        // always appends to the value.
        var editMode = overWrite && textValueOverride == null ? EditStartMode.Overwrite : EditStartMode.Append;
        _inplaceEditorCell = cell;
        // The cell is scrolled into view before AdjustInlineEditorPosition computes the frame from
        // on-screen coordinates.
        ScrollIntoView(cell);
        textEditor.StartEdit(textValueOverride ?? editValue, editMode);

        AdjustInlineEditorPosition();
        UpdateMenuTargets(EditorContextMenu);
        textEditor.editControl.ContextMenu = EditorContextMenu;

        textEditor.Visibility = Visibility.Visible;

        // Opening with seed text counts as a change, so hiding the editor commits even without
        // further typing.
        _inlineTextChanged = !string.IsNullOrEmpty(textValueOverride);

        // EditingValueChanged is sent only for cell edits, not for column header edits.
        if (!columnEdit && _model != null)
        {
            _model.EditingValueChanged(this);
        }
    }

    private string BeginColumnEdit(int column)
    {
        if (_model == null)
        {
            return null;
        }
        if (column < 0 || column >= _modelColumnCount)
        {
            return null;
        }

        return _model.BeginColumnEdit(this, column);
    }

    private void CommitColumnEdit(int column, string value)
    {
        if (_model == null)
        {
            return;
        }
        if (column < 0 || column >= _modelColumnCount)
        {
            return;
        }

        _model.CommitColumnEdit(this, column, value);
    }

    private void CancelColumnEdit(int column)
    {
        if (_model == null)
        {
            return;
        }
        if (column < 0 || column >= _modelColumnCount)
        {
            return;
        }

        _model.CancelColumnEdit(this, column);
    }
    private string BeginCellEdit(int row, int column)
    {
        if (_model == null)
        {
            return null;
        }
        // The display row is converted to a model row before the bounds check and the model call.
        // Commit and cancel do the same.
        row = _rowSizes.RealToModel(row);
        if (row < 0 || row >= _modelRowCount)
        {
            return null;
        }
        if (column < 0 || column >= _modelColumnCount)
        {
            return null;
        }

        return _model.BeginCellEdit(this, row, column);
    }

    private void CommitCellEdit(int row, int column, string value)
    {
        if (_model == null)
        {
            return;
        }
        row = _rowSizes.RealToModel(row);
        if (row < 0 || row >= _modelRowCount)
        {
            return;
        }
        if (column < 0 || column >= _modelColumnCount)
        {
            return;
        }

        _model.CommitCellEdit(this, row, column, value);
    }

    private void CancelCellEdit(int row, int column)
    {
        if (_model == null)
        {
            return;
        }
        row = _rowSizes.RealToModel(row);
        if (row < 0 || row >= _modelRowCount)
        {
            return;
        }
        if (column < 0 || column >= _modelColumnCount)
        {
            return;
        }

        _model.CancelCellEdit(this, row, column);
    }

    private ICellPresenter GetCell(Cell address, CellState cellState)
    {
        if (_model == null)
        {
            return null;
        }

        // Picks the presenter by address kind after checking the index range. The corner is always
        // requested from the model, and an Empty address returns null.
        if (address.IsCell)
        {
            if (address.Row < 0 || address.Row >= _modelRowCount)
            {
                return null;
            }
            if (address.Column < 0 || address.Column >= _modelColumnCount)
            {
                return null;
            }

            return _model.GetCell(this, address.Row, address.Column, cellState);
        }
        if (address.IsRowHead)
        {
            if (address.Row < 0 || address.Row >= _modelRowCount)
            {
                return null;
            }

            return _model.GetRowHeader(this, address.Row, cellState);
        }
        if (address.IsColumnHead)
        {
            if (address.Column < 0 || address.Column >= _modelColumnCount)
            {
                return null;
            }

            return _model.GetColumnHeader(this, address.Column, cellState);
        }
        if (address.IsTableHead)
        {
            return _model.GetGridHeader(this, cellState);
        }
        return null;
    }

    private void CellEditor_UpdateFont()
    {
        textEditor.editControl.FontFamily = CellFontFamily;
        textEditor.editControl.FontSize = CellFontSize;
        textEditor.editControl.FontStyle = CellFontStyle;
        textEditor.editControl.FontWeight = CellFontWeight;

        // Editor padding is three line thicknesses, the same amount GetCellEditFrame grows the
        // frame on each side.
        textEditor.editControl.Padding = new Thickness(CellLineThickness * 3.0);
    }

    private void UpdateMenuTargets(ContextMenu contextMenu)
    {
        if (contextMenu == null)
        {
            return;
        }

        foreach (var menu in contextMenu.Items)
        {
            if (menu is not MenuItem item)
            {
                continue;
            }

            // Menu commands are routed to the editor's text area instead of the grid.
            item.CommandTarget = textEditor.editControl.TextArea;
        }
    }

    private void AdjustInlineEditorPosition()
    {
        if (!_inplaceEditorCell.IsColumnHead && !_inplaceEditorCell.IsCell)
        {
            return;
        }

        // When the cell is scrolled out of view, the editor is hidden but its state is kept.
        var isVisible = _inplaceEditorCell.IsColumnHead
            ? _columnSizes.IsVisible(_inplaceEditorCell.Column, hscroll.Value, GridScrollAreaWidth)
            : _rowSizes.IsVisible(_inplaceEditorCell.Row, FirstVisibleRowScrollableIndex, GridScrollAreaHeight)
              && _columnSizes.IsVisible(_inplaceEditorCell.Column, hscroll.Value, GridScrollAreaWidth);

        var borderSize = textEditor.editPanel.BorderThickness;
        var cellPadding = textEditor.editPanel.Padding;

        var cellRect = GetCellEditFrame(_inplaceEditorCell.Row, _inplaceEditorCell.Column);
        // The editor is at least 200 device-independent units wide.
        var sizePx = 200 * DpiXKoef;

        var editWidth = Math.Max(sizePx, cellRect.Width);
        var editHeight = cellRect.Height;

        var width = editWidth - ((borderSize.Left + borderSize.Right + cellPadding.Left + cellPadding.Right + 2) * DpiXKoef);

        // Word wrap turns on when the text plus padding is at least as wide as the room inside the
        // editor.
        var useWordWrap = _renderer.GetTextWidth(textEditor.Value, _columnSizes.MaxSize) + CellPaddingHorizontalScaled * 2 >= width;

        var linebreaks = LineBreak.CountBreaks(textEditor.Value);
        // The editor shows at least 2 lines. More than one line break gives breaks + 1 lines, with
        // a minimum of 3; long or wrapping single-line text gives the measured line count + 1. The
        // total is capped at 10, so 4 breaks give 5 lines.
        var inplaceLines = Math.Max(linebreaks + 1, 2);

        if (useWordWrap || linebreaks > 1 || textEditor.Value.Length > 200)
        {
            if (linebreaks > 1)
            {
                inplaceLines = Math.Max(linebreaks + 1, 3);
            }
            else
            {
                inplaceLines = _renderer.MeasureTextLineCount(textEditor.Value, width, 10) + 1;
            }
        }

        inplaceLines = Math.Min(inplaceLines, 10);
        var desiredEditHeight = Math.Ceiling(_renderer.SingleLineHeight * inplaceLines);
        desiredEditHeight += (borderSize.Top + borderSize.Bottom
                              + cellPadding.Bottom + textEditor.editControl.Padding.Top + textEditor.editControl.Padding.Bottom) * DpiYKoef;
        editHeight = Math.Max(editHeight, desiredEditHeight);
        editHeight += (textEditor.editPanel.ActualHeight + textEditor.editPanel.Margin.Top + textEditor.editPanel.Margin.Bottom) * DpiYKoef;

        // The size is clamped to the grid area and then raised to the host's minimums.
        editWidth = Math.Min(GridAreaWidth - RowHeaderWidth, editWidth);
        editWidth = Math.Max(CellEditorHost.MIN_WIDTH, editWidth);
        editHeight = Math.Min(GridAreaHeight - ColumnHeaderHeight, editHeight);
        editHeight = Math.Max(CellEditorHost.MIN_HEIGHT, editHeight);

        // A frame that spills past the right or bottom edge is shifted back inside. A frame past
        // the left or top edge is moved to −1.
        if (cellRect.Left + editWidth > GridAreaWidth)
        {
            cellRect.Offset(GridAreaWidth - (cellRect.Left + editWidth), 0);
        }
        if (cellRect.Left < 0)
        {
            cellRect.Offset(-1 - cellRect.Left, 0);
        }
        if (cellRect.Top + editHeight > GridAreaHeight)
        {
            cellRect.Offset(0, GridAreaHeight - (cellRect.Top + editHeight));
        }
        if (cellRect.Top < 0)
        {
            cellRect.Offset(0, -1 - cellRect.Top);
        }

        textEditor.Visibility = isVisible ? Visibility.Visible : Visibility.Hidden;
        // Position and size are converted back from device pixels to WPF units.
        textEditor.Margin = new Thickness(cellRect.Left / DpiXKoef, cellRect.Top / DpiYKoef, 0, 0);
        textEditor.Width = editWidth / DpiXKoef;
        textEditor.Height = editHeight / DpiYKoef;

        textEditor.wordWrap.IsChecked = useWordWrap;
    }
    #endregion

    #region selections

    private void SyncSelection(CellSelection cellSelection)
    {
        // Selection values echoed back while OnChangeSelectedCells sets Selection are ignored.
        if (_updatingSelection)
        {
            return;
        }

        // A selection equal to the current one changes nothing and raises no event.
        if (TextGridSelection.Equals(cellSelection, _gridSelection))
        {
            return;
        }

        _gridSelection.SetSelection(cellSelection);
        AssignCurrentCell(_gridSelection.ContainedCell());

        OnChangeSelectedCells(false);
        InvalidateView();
    }

    private void SetSelectedRange(Cell origin, Cell cell, bool isInvokedByUser)
    {
        // The selection is updated first, then compared with the Selection property; the event and
        // redraw happen only when they differ.
        _gridSelection.UpdateSelection(origin, cell);

        if (TextGridSelection.Equals(Selection, _gridSelection))
        {
            return;
        }

        AssignCurrentCell(cell);
        OnChangeSelectedCells(isInvokedByUser);
        InvalidateView();
    }
    private void AssignCurrentCell(Cell cell)
    {
        if (cell == _currentCell)
        {
            return;
        }

        _currentCell = cell;
        _Invalidate();
    }

    /// <summary>
    /// Keeps the current cell and the selection inside a changed grid extent.
    /// </summary>
    private void CheckSelectionBounds(int columnCount, int rowCount)
    {
        if (_currentCell.IsEmpty)
        {
            return;
        }
        var shape = _gridSelection.Shape;
        var selection = _gridSelection.Bounds;

        // The shape, bounds and clipped current cell are captured before CheckSelection, so a
        // change can be detected afterwards.
        var clipped = _currentCell.ClipTo(columnCount, rowCount);

        _gridSelection.CheckSelection(columnCount, rowCount);

        var selectionChanged = shape != _gridSelection.Shape || !selection.Equals(_gridSelection.Bounds);
        var currentChanged = clipped != _currentCell;
        if (!selectionChanged && !currentChanged)
        {
            return;
        }

        if (currentChanged)
        {
            AssignCurrentCell(clipped);
        }

        OnChangeSelectedCells(false);
        _Invalidate();
    }

    private void OnChangeSelectedCells(bool isInvokedByUser)
    {
        try
        {
            _updatingSelection = true;
            // Selection is set while the guard is on, so the SyncSelection triggered by the
            // property callback returns at once.
            Selection = new CellSelection(_gridSelection);
        }
        finally
        {
            _updatingSelection = false;
        }

        if (_selectedCellsChanged != null)
        {
            _selectedCellsChanged(this, new SelectionChangedEventArgs()
            {
                IsInvokedByUser = isInvokedByUser
            });
        }
    }

    private void SelectFromPointer(Cell cell)
    {
        // Shift+click extends from the current cell without starting a drag.
        if (ShiftPressed)
        {
            SetSelectedRange(_currentCell, cell, true);
        }
        else
        {
            // Clicking the corner while everything is selected resets the selection from Empty to
            // Empty instead of reselecting all.
            if (cell.IsTableHead && _gridSelection.IsAll())
            {
                SetSelectedRange(Cell.Empty, Cell.Empty, true);
                return;
            }
            SetSelectedRange(cell, cell, true);
            if (!cell.IsTableHead)
            {
                _dragStartCell = cell;
                _dragTimer.IsEnabled = true;
                CaptureMouse();
            }
        }
    }

    private bool IsDragSelection(Cell cell)
    {
        // A drag continues only over the same kind of target it started on: cells with cells, row
        // headers with anything that has a row, and column headers with anything that has a
        // column.
        if (_dragStartCell.IsCell && cell.IsCell)
        {
            return true;
        }
        if (_dragStartCell.IsRowHead && cell.HasRow)
        {
            return true;
        }
        if (_dragStartCell.IsColumnHead && cell.HasColumn)
        {
            return true;
        }
        return false;
    }

    // Drag fill: extends the selection into a block that contains the source, then
    // commits the delta on mouse up. _dragFillSource holds the anchor block frozen for the gesture.
    private bool HitDragFillHandle(Point pt)
    {
        var handle = GetDragFillHandleRect();
        if (handle.IsEmpty)
        {
            return false;
        }

        // The 7 px handle is inflated by 3 on each side, giving a 13 × 13 hit square.
        handle.Inflate(3, 3);
        return handle.Contains(pt);
    }

    private bool TryBeginDragFill(Point pt)
    {
        // Needs a model, an editable grid, no open editor and a hit on the handle. The model can
        // still refuse through BeginDragFill.
        if (_dragFillActive || _model == null || IsReadOnly || IsEditing || !HitDragFillHandle(pt))
        {
            return false;
        }

        var source = _gridSelection.Bounds;
        if (!_model.BeginDragFill(this, ModelRect(source)))
        {
            return false;
        }

        _dragFillActive = true;
        _dragFillDirection = DragFillDirection.None;
        // A new CellSelection built from the current one is kept as the source for the whole
        // gesture.
        _dragFillSource = new CellSelection(_gridSelection);
        _dragTimer.IsEnabled = true;
        Cursor = Cursors.Cross;
        CaptureMouse();
        return true;
    }

    private void UpdateDragFill(Point pt)
    {
        if (!_dragFillActive || _dragFillSource == null)
        {
            return;
        }
        if (_modelColumnCount <= 0 || _modelRowCount <= 0)
        {
            return;
        }

        var hoverColumn = GetColumnSeriesIndexOnPosition(pt.X, RowHeaderWidth, _columnSizes);
        // The hover column and row are clamped into the grid. A row above the band resolves to 0;
        // any other negative row resolves to the last row.
        if (hoverColumn < 0)
        {
            hoverColumn = 0;
        }
        if (hoverColumn >= _modelColumnCount)
        {
            hoverColumn = _modelColumnCount - 1;
        }

        var hoverRow = GetRowSeriesIndexOnPosition(pt.Y, ColumnHeaderHeight, _rowSizes, FirstVisibleRowScrollableIndex);
        if (hoverRow < 0)
        {
            hoverRow = pt.Y <= ColumnHeaderHeight ? 0 : _modelRowCount - 1;
        }
        if (hoverRow >= _modelRowCount)
        {
            hoverRow = _modelRowCount - 1;
        }

        var source = _dragFillSource.Bounds;
        // The direction is chosen from how far the pointer is past each edge of the source,
        // keeping the previous direction where it ties.
        _dragFillDirection = DragFillQuadrant(pt, source);

        var left = source.LeftColumn;
        var right = source.RightColumn;
        var top = source.TopRow;
        var bottom = source.BottomRow;
        // Only one edge extends, and the others stay at the source. For example, source columns
        // 2..3 with the pointer over column 7 moving Right give 2..7.
        if (_dragFillDirection == DragFillDirection.Right)
        {
            right = Math.Max(source.RightColumn, hoverColumn);
        }
        else if (_dragFillDirection == DragFillDirection.Left)
        {
            left = Math.Min(source.LeftColumn, hoverColumn);
        }
        else if (_dragFillDirection == DragFillDirection.Down)
        {
            bottom = Math.Max(source.BottomRow, hoverRow);
        }
        else if (_dragFillDirection == DragFillDirection.Up)
        {
            top = Math.Min(source.TopRow, hoverRow);
        }

        var current = _gridSelection.Bounds;
        // An unchanged block raises no selection event.
        if (current.LeftColumn == left && current.RightColumn == right && current.TopRow == top && current.BottomRow == bottom)
        {
            return;
        }

        // A column source keeps whole-column fills; other sources fill a cell rectangle.
        var fill = _dragFillSource.IsColumns()
            ? CellSelection.ColumnRange(left, right - left + 1)
            : CellSelection.CellRange(new CellRect(top, bottom, left, right));
        _gridSelection.SetSelection(fill);
        OnChangeSelectedCells(true);
        InvalidateView();
    }
    private void FinishDragFill(bool commit)
    {
        if (!_dragFillActive || _dragFillSource == null)
        {
            return;
        }

        var source = _dragFillSource.Bounds;
        var fill = _gridSelection.Bounds;

        // The fill counts as changed when it extends beyond the source on any side.
        var changed =
            fill.LeftColumn < source.LeftColumn
            || fill.RightColumn > source.RightColumn
            || fill.TopRow < source.TopRow
            || fill.BottomRow > source.BottomRow;

        // Gesture state is cleared and capture released before the model is called. The source is
        // kept in restore for the cancel path.
        var restore = _dragFillSource;
        _dragFillActive = false;
        _dragFillDirection = DragFillDirection.None;
        _dragFillSource = null;
        _dragTimer.IsEnabled = false;

        if (IsMouseCaptured)
        {
            ReleaseMouseCapture();
        }

        if (_model == null)
        {
            return;
        }

        if (commit && changed)
        {
            // A commit passes source and fill as model row ranges, and the selection stays on the
            // filled block.
            _model.CommitDragFill(this, ModelRect(source), ModelRect(fill));
            return;
        }

        // On cancel, the source selection is restored if it differs, and the model is then told to
        // cancel.
        if (!TextGridSelection.Equals(restore, _gridSelection))
        {
            _gridSelection.SetSelection(restore);
            OnChangeSelectedCells(false);
            InvalidateView();
        }

        _model.CancelDragFill(this, ModelRect(source));
    }

    // Quadrant selection to follow block drag and fill
    private DragFillDirection DragFillQuadrant(Point pt, CellRect source)
    {
        // Each distance is positive only when the pointer is past that edge: horizontal holds the
        // distance past the right edge and vertical the distance past the left edge. Column
        // sources ignore rows.
        var right = pt.X - (GetColumnLeft(source.RightColumn) + _columnSizes.GetColumnSize(source.RightColumn));
        var left = GetColumnLeft(source.LeftColumn) - pt.X;
        double bottom = 0;
        double top = 0;
        if (!_dragFillSource.IsColumns())
        {
            bottom = pt.Y - (GetRowTop(source.BottomRow) + _rowSizes.GetSizeByRealIndex(source.BottomRow));
            top = GetRowTop(source.TopRow) - pt.Y;
        }

        var horizontal = Math.Max(right, 0);
        var vertical = Math.Max(left, 0);
        var below = Math.Max(bottom, 0);
        var above = Math.Max(top, 0);

        var max = horizontal;
        if (vertical > max)
        {
            max = vertical;
        }
        if (below > max)
        {
            max = below;
        }
        if (above > max)
        {
            max = above;
        }
        if (max <= 0)
        {
            return DragFillDirection.None;
        }

        // The current direction is kept while it ties the largest distance; otherwise the order is
        // Right, Left, Down, Up. For example, 40 px right and 40 px below keeps Down during a Down
        // fill, but a fresh fill picks Right.
        if (_dragFillDirection == DragFillDirection.Right && horizontal == max)
        {
            return DragFillDirection.Right;
        }

        if (_dragFillDirection == DragFillDirection.Left && vertical == max)
        {
            return DragFillDirection.Left;
        }

        if (_dragFillDirection == DragFillDirection.Down && below == max)
        {
            return DragFillDirection.Down;
        }

        if (_dragFillDirection == DragFillDirection.Up && above == max)
        {
            return DragFillDirection.Up;
        }

        if (horizontal == max)
        {
            return DragFillDirection.Right;
        }

        if (vertical == max)
        {
            return DragFillDirection.Left;
        }

        if (below == max)
        {
            return DragFillDirection.Down;
        }

        return DragFillDirection.Up;
    }

    private CellRect ModelRect(CellRect bounds)
    {
        // Display rows are mapped to model rows and swapped when the mapping reverses their order.
        // For example, display 3..5 mapping to 9 and 7 gives 7..9.
        var initialRow = _rowSizes.RealToModel(bounds.TopRow);
        var endRow = _rowSizes.RealToModel(bounds.BottomRow);
        if (endRow < initialRow)
        {
            var swap = initialRow;
            initialRow = endRow;
            endRow = swap;
        }

        return new CellRect(initialRow, endRow, bounds.LeftColumn, bounds.RightColumn);
    }
    private void SetHover(Cell cell)
    {
        // Hover is split into body row and column, header row and column, and the cell. A redraw
        // is requested only when one of these changes.
        int? hoverRow = cell.IsCell ? cell.Row : null;
        int? hoverColumn = cell.IsCell ? cell.Column : null;
        int? hoverRowHeader = cell.IsRowHead ? cell.Row : null;
        int? hoverColumnHeader = cell.IsColumnHead ? cell.Column : null;
        var hoverCell = cell.IsEmpty ? Cell.Empty : cell;
        if (hoverRow == _mouseOverRow && hoverColumn == _mouseOverColumn
            && hoverRowHeader == _mouseOverRowHeader && hoverColumnHeader == _mouseOverColumnHeader
            && hoverCell == _mouseOverCell)
        {
            return;
        }
        _mouseOverRow = hoverRow;
        _mouseOverColumn = hoverColumn;
        _mouseOverRowHeader = hoverRowHeader;
        _mouseOverColumnHeader = hoverColumnHeader;
        _mouseOverCell = hoverCell;
        _Invalidate();
    }

    /// <summary>
    /// Axis hovers persist across mouse moves, a leave must clear every axis or headers stay lit.
    /// </summary>
    private void ClearAxisHover()
    {
        if (!_mouseOverRow.HasValue && !_mouseOverColumn.HasValue
            && !_mouseOverRowHeader.HasValue && !_mouseOverColumnHeader.HasValue)
        {
            return;
        }
        _mouseOverRow = null;
        _mouseOverColumn = null;
        _mouseOverRowHeader = null;
        _mouseOverColumnHeader = null;
        _Invalidate();
    }
    #endregion

    #region Command actions

    /// <summary>First active region under the point, or null.</summary>
    private ActiveRegion HitActiveRegion(Point pt)
    {
        // Regions are tested in list order, and the first one that contains the point wins.
        for (var i = 0; i < _currentCellActiveRegions.Count; i++)
        {
            var region = _currentCellActiveRegions[i];
            if (region.Rect.Contains(pt))
            {
                return region;
            }
        }

        return null;
    }

    private bool RaiseColumnHeaderClick(int column)
    {
        if (column < 0 || column >= _modelColumnCount)
        {
            return false;
        }

        var e = new ColumnClickEventArgs()
        {
            Grid = this,
            Column = column,
        };
        // The Handled flag is returned; with no subscriber it stays false.
        if (_columnHeaderClick != null)
        {
            _columnHeaderClick(this, e);
        }

        return e.Handled;
    }

    private bool RaiseRowHeaderClick(int row)
    {
        if (row < 0 || row >= _modelRowCount)
        {
            return false;
        }

        var e = new RowClickEventArgs()
        {
            Grid = this,
            Row = row,
        };
        if (_rowHeaderClick != null)
        {
            _rowHeaderClick(this, e);
        }

        return e.Handled;
    }

    /// <summary>Reports a command action to the model; true when the model claims it.</summary>
    private bool HandleCommand(CommandAction commandAction, Cell address, object commandParameter)
    {
        if (Model == null)
        {
            return false;
        }

        var handled = false;
        var modelAddress = RealToModel(address);
        // Held modifiers are ORed into the action flags, so Ctrl+click is sent as Click with
        // Control. The address carries a model row.
        commandAction |= ShiftPressed ? CommandAction.Shift : 0;
        commandAction |= ControlPressed ? CommandAction.Control : 0;
        commandAction |= AltPressed ? CommandAction.Alt : 0;
        Model.HandleCommand(this, commandAction, modelAddress, commandParameter, ref handled);
        return handled;
    }

    #endregion

    #region Cursor handling

    private bool HandleCursorMove(KeyEventArgs e)
    {
        // A key with no motion returns false and leaves the event unhandled.
        var motion = ClassifyCursorMotion(e.Key, Keyboard.Modifiers);
        if (motion == GridCursorMotion.None)
        {
            return false;
        }

        var row = _currentCell.Row;
        var column = _currentCell.Column;
        var wrap = false;

        switch (motion)
        {
            case GridCursorMotion.Up:
                --row;
                break;
            case GridCursorMotion.Down:
                ++row;
                break;
            case GridCursorMotion.Left:
                --column;
                break;
            case GridCursorMotion.Right:
                ++column;
                break;
            // Home and End change only the column, paging moves by the visible row count, and Tab
            // motions ask MoveCurrentCell to wrap across rows.
            case GridCursorMotion.LineHome:
            case GridCursorMotion.RowHome:
                column = 0;
                break;
            case GridCursorMotion.LineEnd:
            case GridCursorMotion.RowEnd:
                column = _modelColumnCount - 1;
                break;
            case GridCursorMotion.PageDown:
                row += VisibleRowCount;
                break;
            case GridCursorMotion.PageUp:
                row -= VisibleRowCount;
                break;
            case GridCursorMotion.ColumnHome:
                row = 0;
                break;
            case GridCursorMotion.ColumnEnd:
                row = _modelRowCount - 1;
                break;
            case GridCursorMotion.GridHome:
                row = 0;
                column = 0;
                break;
            case GridCursorMotion.GridEnd:
                row = _modelRowCount - 1;
                column = _modelColumnCount - 1;
                break;
            case GridCursorMotion.TabNext:
                column = _currentCell.Column + 1;
                wrap = true;
                break;
            case GridCursorMotion.TabPrevious:
                column = _currentCell.Column - 1;
                wrap = true;
                break;
        }

        return MoveCurrentCell(row, column, wrap, e);
    }

    /// <summary>
    /// The motion a key and modifier combination makes in the grid, or None when no motion uses the combination.
    /// </summary>
    private static GridCursorMotion ClassifyCursorMotion(Key key, ModifierKeys modifiers)
    {
        var control = (modifiers & ModifierKeys.Control) != 0;
        var controlOnly = modifiers == ModifierKeys.Control;
        var shift = (modifiers & ModifierKeys.Shift) != 0;
        var shiftOnly = modifiers == ModifierKeys.Shift;
        var alt = (modifiers & ModifierKeys.Alt) != 0;
        var windows = (modifiers & ModifierKeys.Windows) != 0;
        var none = modifiers == ModifierKeys.None;

        // Alt or Windows disables every motion. Ctrl+Shift arrows behave like Ctrl arrows, and
        // Shift with plain navigation keys behaves like the plain key; the held Shift makes
        // MoveCurrentCell extend the selection.
        if (windows || alt)
        {
            return GridCursorMotion.None;
        }

        if (none || shiftOnly)
        {
            if (key == Key.Up)
            {
                return GridCursorMotion.Up;
            }

            if (key == Key.Down)
            {
                return GridCursorMotion.Down;
            }

            if (key == Key.Left)
            {
                return GridCursorMotion.Left;
            }

            if (key == Key.Right)
            {
                return GridCursorMotion.Right;
            }

            if (key == Key.Home)
            {
                return GridCursorMotion.LineHome;
            }

            if (key == Key.End)
            {
                return GridCursorMotion.LineEnd;
            }

            if (key == Key.PageDown)
            {
                return GridCursorMotion.PageDown;
            }

            if (key == Key.PageUp)
            {
                return GridCursorMotion.PageUp;
            }
        }

        if (control && shift)
        {
            if (key == Key.Up)
            {
                return GridCursorMotion.ColumnHome;
            }

            if (key == Key.Down)
            {
                return GridCursorMotion.ColumnEnd;
            }

            if (key == Key.Left)
            {
                return GridCursorMotion.RowHome;
            }

            if (key == Key.Right)
            {
                return GridCursorMotion.RowEnd;
            }
        }

        if (controlOnly)
        {
            if (key == Key.Up)
            {
                return GridCursorMotion.ColumnHome;
            }

            if (key == Key.Down)
            {
                return GridCursorMotion.ColumnEnd;
            }

            if (key == Key.Left)
            {
                return GridCursorMotion.RowHome;
            }

            if (key == Key.Right)
            {
                return GridCursorMotion.RowEnd;
            }

            if (key == Key.Home)
            {
                return GridCursorMotion.GridHome;
            }

            if (key == Key.End)
            {
                return GridCursorMotion.GridEnd;
            }
        }

        // Tab moves only with no modifier, or with Shift alone.
        if (none && key == Key.Tab)
        {
            return GridCursorMotion.TabNext;
        }

        if (shiftOnly && key == Key.Tab)
        {
            return GridCursorMotion.TabPrevious;
        }

        return GridCursorMotion.None;
    }

    /// <summary>Keyboard motions over the grid, named after what each one moves to.</summary>
    private enum GridCursorMotion
    {
        None,
        Up,
        Down,
        Left,
        Right,
        LineHome,
        LineEnd,
        PageUp,
        PageDown,
        ColumnHome,
        ColumnEnd,
        RowHome,
        RowEnd,
        GridHome,
        GridEnd,
        TabNext,
        TabPrevious,
    }

    private bool MoveCurrentCell(int row, int column, bool wrap, KeyEventArgs e = null)
    {
        // The key is marked handled even when clamping leaves the cell where it was.
        if (e != null)
        {
            e.Handled = true;
        }

        // A row below 0 becomes −1, the column header row, and a row past the end becomes the last
        // row. A column below 0 without wrap becomes −1, the row header.
        if (row < 0)
        {
            row = -1;
        }

        if (row >= _modelRowCount)
        {
            row = _modelRowCount - 1;
        }

        if (column < 0)
        {
            // Wrapping moves to the neighbor row's last or first column and stops at the grid
            // corners. For example, Tab from column 4 of 5 in row 3 goes to row 4, column 0; on
            // the last row it stays on the last cell.
            if (wrap)
            {
                --row;
                if (row < 0)
                {
                    row = 0;
                    column = 0;
                }
                else
                {
                    column = _modelColumnCount - 1;
                }
            }
            else
            {
                column = -1;
            }
        }

        if (column >= _modelColumnCount)
        {
            if (wrap)
            {
                ++row;
                if (row >= _modelRowCount)
                {
                    row = _modelRowCount - 1;
                    column = _modelColumnCount - 1;
                }
                else
                {
                    column = 0;
                }
            }
            else
            {
                column = _modelColumnCount - 1;
            }
        }

        var position = new Cell(column, row);

        // With Shift held, the range extends from the _shiftDragStartCell anchor; Tab always
        // selects a single cell.
        if (ShiftPressed && (e == null || e.Key != Key.Tab))
        {
            SetSelectedRange(_shiftDragStartCell, position, true);
        }
        else
        {
            SetSelectedRange(position, position, true);
        }

        // Uses _currentCell, which SetSelectedRange has just set to the new position.
        ScrollIntoView(_currentCell);
        return true;
    }

    #endregion

    #region Tool tips

    private void HandleMouseMoveTooltip()
    {
        // An open editor hides any tooltip.
        if (IsEditing)
        {
            HideTooltip();
            return;
        }

        // A hover region's tooltip takes priority. A cell's tooltip is shown when its presenter
        // wants it always, or when the cell's text was drawn trimmed.
        if (_currentHoverRegion != null && _currentHoverRegion.Tooltip != null)
        {
            ShowTooltip(_currentHoverRegion, _currentHoverRegion.Tooltip);
            return;
        }

        if (_currentHoverRegion == null)
        {
            var cellPresenter = GetCell(_mouseOverCell, CellState.Measurement);
            if (cellPresenter != null
                && (cellPresenter.ToolTipVisibility == TooltipVisibilityMode.Always || _mouseOverCellIsTrimmed))
            {
                var toolTip = cellPresenter.ToolTipText;
                if (toolTip != null)
                {
                    ShowTooltip(_mouseOverCell, toolTip);
                    return;
                }
            }
        }

        HideTooltip();
    }

    private void HideTooltip()
    {
        if (_tooltip != null && _tooltip.IsOpen)
        {
            _tooltip.IsOpen = false;
        }
        _tooltipTarget = null;
        if (_tooltipTimer != null)
        {
            _tooltipTimer.IsEnabled = false;
        }
    }

    private void ShowTooltip(object tooltipTarget, string text)
    {
        // The same target and text keep the running timer, so the delay is not restarted on each
        // move.
        if (Equals(tooltipTarget, _tooltipTarget) && string.Equals(_tooltipText, text))
        {
            return;
        }

        HideTooltip();
        if (string.IsNullOrEmpty(text))
        {
            return;
        }

        // The tooltip and timer are created on first use. Text wraps at 500 units, and content
        // taller than 350 units scrolls.
        if (_tooltip is null)
        {
            _tooltip = new ToolTip()
            {
                Content = new ScrollViewer()
                {
                    MaxHeight = 350,
                    HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden,
                    VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                    Content = new TextBlock()
                    {
                        MaxWidth = 500,
                        TextWrapping = TextWrapping.Wrap,
                    }
                }
            };
        }
        if (_tooltipTimer is null)
        {
            _tooltipTimer = new DispatcherTimer();
            _tooltipTimer.Interval = TimeSpan.FromSeconds(0.5);
            _tooltipTimer.Tick += _tooltipTimer_Tick;
        }
        _tooltipText = text;
        _tooltipTarget = tooltipTarget;

        ((TextBlock)((ScrollViewer)_tooltip.Content).Content).Text = text;
        // The timer opens the tooltip after 0.5 s.
        _tooltipTimer.IsEnabled = true;
    }

    #endregion

    #region Autoscroll at border of view

    /// <summary>
    /// Scroll delta per axis while dragging beyond the scrollable area; zero while the pointer stays inside.
    /// </summary>
    private (double deltaX, double deltaY) GetDragScrollAutoDelta(Point mousePos)
    {
        // A row-header drag ignores horizontal edges and a column-header drag ignores vertical
        // edges. Otherwise the scrollable area starts past the headers and frozen bands.
        var left = _dragStartCell.IsRowHead ? 0 : RowHeaderWidth + _columnSizes.FrozenSize;
        var right = GridAreaWidth;
        var top = _dragStartCell.IsColumnHead ? 0 : ColumnHeaderHeight + _rowSizes.FrozenSize;
        var bottom = GridAreaHeight;

        double deltaX = 0;
        double deltaY = 0;
        if (!_dragStartCell.IsRowHead)
        {
            if (mousePos.X < left)
            {
                deltaX = mousePos.X - left;
            }
            else if (mousePos.X > right)
            {
                deltaX = mousePos.X - right;
            }
        }

        if (!_dragStartCell.IsColumnHead)
        {
            if (mousePos.Y < top)
            {
                deltaY = mousePos.Y - top;
            }
            else if (mousePos.Y > bottom)
            {
                deltaY = mousePos.Y - bottom;
            }
            // The vertical delta is measured in units of half a line height. For example, 30 px
            // below the bottom with 20 px lines gives 3 rows per tick. Negative deltas are dropped
            // while the offset is already at 0.
            deltaY /= _renderer.SingleLineHeight / 2;
        }

        if (hscroll.Value <= 0 && deltaX < 0)
        {
            deltaX = 0;
        }

        if (vscroll.Value <= 0 && deltaY < 0)
        {
            deltaY = 0;
        }

        return (deltaX, deltaY);
    }
    #endregion

    #region Batching and invalidation

    private InvalidationContext CreateInvalidationContext()
    {
        return new InvalidationContext(this);
    }

    private void EnterInvalidation()
    {
        ++_invalidationCount;
    }
    private void LeaveInvalidation()
    {
        // The count is held at zero or above, and each leave tries to publish.
        --_invalidationCount;
        if (_invalidationCount < 0)
        {
            _invalidationCount = 0;
        }

        PublishInvalidation();
    }

    /// <summary>
    /// Coalesced invalidation, raised at most once when the outermost scope closes.
    /// </summary>
    private void _Invalidate()
    {
        _isInvalidated = true;
    }

    /// <summary>
    /// Redraws now when no scope is open, otherwise defers to the outermost close.
    /// </summary>
    private void InvalidateView()
    {
        _Invalidate();
        PublishInvalidation();
    }

    private void PublishInvalidation()
    {
        // Nothing is drawn while a scope is open. For example, two nested scopes that each call
        // _Invalidate produce one InvalidateVisual when the outer one closes.
        if (_invalidationCount > 0)
        {
            return;
        }

        if (!_isInvalidated)
        {
            return;
        }

        _isInvalidated = false;

        image.InvalidateVisual();
    }

    public void InlineEditorChanged()
    {
        // Changes reported while the editor is hidden are ignored; HideInlineEditor hides the
        // editor before clearing its text.
        if (textEditor.Visibility != Visibility.Visible)
        {
            return;
        }

        _inlineTextChanged = true;
        if(_model == null)
            return;
        _model.EditingValueChanged(this);
    }
    #endregion

    #region Modifiers

    /// <summary>
    /// Modifier state is read from Keyboard at the moment of each call.
    /// </summary>
    private static bool ControlPressed => (Keyboard.Modifiers & ModifierKeys.Control) != 0;

    private static bool ControlOnlyPressed => Keyboard.Modifiers == ModifierKeys.Control;

    private static bool ShiftPressed => (Keyboard.Modifiers & ModifierKeys.Shift) != 0;

    private static bool ShiftOnlyPressed => Keyboard.Modifiers == ModifierKeys.Shift;

    private static bool AltPressed => (Keyboard.Modifiers & ModifierKeys.Alt) != 0;

    private static bool WindowsPressed => (Keyboard.Modifiers & ModifierKeys.Windows) != 0;

    private static bool NoModifiersPressed => Keyboard.Modifiers == ModifierKeys.None;

    #endregion

    #region Value resampling

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private double HorizontalPixelScaled(double width)
    {
        // For example, 3 at scale 1.5 is 4.5 and rounds to 4, while 5 at scale 1.5 is 7.5 and
        // rounds to 8.
        var pixelCount = width * DpiXKoef;

        return Math.Round(pixelCount, MidpointRounding.ToEven);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private double VerticalPixelScaled(double height)
    {
        var pixelCount = height * DpiYKoef;

        return Math.Round(pixelCount, MidpointRounding.ToEven);
    }
    #endregion


    /// <summary>
    /// Reports the key combinations that move the grid cursor, using the same classification as
    /// HandleCursorMove.
    /// </summary>
    public static bool IsGestureUsed(Key key, ModifierKeys modifiers)
    {
        return ClassifyCursorMotion(key, modifiers) != GridCursorMotion.None;
    }
}
