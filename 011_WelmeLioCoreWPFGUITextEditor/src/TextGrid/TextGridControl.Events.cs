/*
 * Turns raw WPF input on the grid's drawing surface into grid actions. Mouse presses, moves and
 * releases drive cell selection, column-edge resizing, drag fill and model commands; keys move the
 * current cell or open the inline editor; wheel and scroll-bar events move the view. Each pointer
 * position is scaled to device pixels with ScaleToDevice and then resolved to a Cell with
 * GetCellAddress, so hit tests use the renderer's pixel space. Button down sets drag state
 * (_dragStartCell, _resizingColumn, _dragFillActive), mouse move and the drag timer read it, and
 * button up or capture loss clears it. Most handlers open an invalidation scope, so the many state
 * changes inside produce one redraw.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;
using WelmeLio.Core.WPFGUI.Enhancements.Behavior.HorizontalMouse;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Constant;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Events;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Helper;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Support;
using SkiaSharp.Views.Desktop;
using SelectionChangedEventArgs = WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Events.SelectionChangedEventArgs;

namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid;

/// <summary>
/// Mouse, selection, and keyboard interaction.
/// </summary>
partial class TextGridControl
{
    #region Selection events

    /// <summary>
    /// The public add and remove forward to the private backing event. OnChangeSelectedCells raises
    /// that event after the Selection property has been updated.
    /// </summary>
    public event EventHandler<SelectionChangedEventArgs> SelectedCellsChanged
    {
        add { _selectedCellsChanged += value; }
        remove { _selectedCellsChanged -= value; }
    }

    /// <summary>
    /// Raised before the press selects anything. A handler that sets Handled stops the header from
    /// being selected in OnMouseLeftButtonDown.
    /// </summary>
    public event Action<object, ColumnClickEventArgs> ColumnHeaderClick
    {
        add { _columnHeaderClick += value; }
        remove { _columnHeaderClick -= value; }
    }
    /// <summary>
    /// Handlers receive a model row index, because the display row is converted with RealToModel
    /// before the event is raised.
    /// </summary>
    public event Action<object, RowClickEventArgs> RowHeaderClick
    {
        add { _rowHeaderClick += value; }
        remove { _rowHeaderClick -= value; }
    }
    #endregion

    private event EventHandler<SelectionChangedEventArgs> _selectedCellsChanged;
    private event Action<object, ColumnClickEventArgs> _columnHeaderClick;
    private event Action<object, RowClickEventArgs> _rowHeaderClick;

    #region WPF event handlers

    /// <summary>
    /// Focus given to the control itself is passed on to the image, which owns the key and
    /// text-input handlers. When the inline editor is open, the editor keeps focus.
    /// </summary>
    protected override void OnGotFocus(RoutedEventArgs e)
    {
        if (!IsEditing)
        {
            Keyboard.Focus(image);
        }

        base.OnGotFocus(e);
    }
    protected override void OnDpiChanged(DpiScale oldDpi, DpiScale newDpi)
    {
        // Setting CurrentScale rebuilds cell metrics and reruns the size pass, so a change of DPI
        // remeasures the headers, columns and rows.
        CurrentScale = newDpi;
        base.OnDpiChanged(oldDpi, newDpi);
    }

    protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
    {
        var pt = ScaleToDevice(e.GetPosition(image));
        // The drag-fill handle is tested first because it sits on the corner of a selected cell.
        // Otherwise the same press would start a plain selection.
        if (TryBeginDragFill(pt))
        {
            e.Handled = true;
            base.OnMouseLeftButtonDown(e);
            return;
        }
        var cell = GetCellAddress(pt);
        // A point outside the grid, or a grid with no columns, resolves to Empty. The press then
        // returns before the base handler runs.
        if (cell.IsEmpty)
        {
            return;
        }

        var region = HitActiveRegion(pt);
        // An active region inside the cell can claim the click through the model. When the model
        // reports it handled, no resize or selection follows.
        if (region != null && HandleCommand(CommandAction.Click, cell, region.CommandParameter))
        {
            return;
        }

        using (CreateInvalidationContext())
        {
            // A press on a column border in the header band starts a resize. The start width and
            // the press point are stored for OnMouseMove, and mouse capture keeps moves arriving
            // while the pointer is outside the control.
            var columnIndex = GetResizingColumn(pt);
            if (columnIndex != -1)
            {
                Cursor = Cursors.SizeWE;
                _resizingColumn = columnIndex;
                _resizingColumnOrigin = pt;
                _resizingColumnStartSize = _columnSizes.GetColumnSize(columnIndex);
                CaptureMouse();
            }

            var dispatched = false;
            // Header click events fire only when no resize started. The row-header result
            // overwrites the column-header one, so dispatched holds the result of the last event
            // raised.
            if (_resizingColumn == null && cell.IsColumnHead)
            {
                dispatched = RaiseColumnHeaderClick(cell.Column);
            }
            if (cell.IsRowHead)
            {
                dispatched = RaiseRowHeaderClick(_rowSizes.RealToModel(cell.Row));
            }

            // A press within one second of a double-click auto-size is treated as the tail of that
            // gesture, so it does not reselect the header it lands on.
            var dblClick = _lastDblClickResize.HasValue &&
                DateTime.Now - _lastDblClickResize.Value <= TimeSpan.FromSeconds(1);

            var shouldSelect = (_resizingColumn == null && cell.IsColumnHead)
                || cell.IsRowHead
                || cell.IsTableHead;
            // Body cells always select. Headers and the corner select only when no click handler
            // claimed the press and no auto-size double-click has just happened.
            if (cell.IsCell || (!dispatched && shouldSelect && !dblClick))
            {
                SelectFromPointer(cell);
            }
        }

        base.OnMouseLeftButtonDown(e);
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
        using (CreateInvalidationContext())
        {
            var pt = ScaleToDevice(e.GetPosition(image));
            var cell = GetCellAddress(pt);

            _mouseCursorPoint = pt;
            // While a drag fill is running, a move only retargets the fill block; resizing, hover
            // and drag selection are skipped.
            if (_dragFillActive)
            {
                Cursor = Cursors.Cross;
                UpdateDragFill(pt);
                base.OnMouseMove(e);
                return;
            }

            if (_resizingColumn != null)
            {
                // The new width is the start width plus the rounded horizontal travel. For
                // example, start 80, press at x 300 and pointer at 323.4 give 80 + 23 = 103. The
                // width is passed by ref, and the value after the call is what the model receives.
                var width = _resizingColumnStartSize.Value + (int)Math.Round(pt.X - _resizingColumnOrigin.Value.X);
                if (_columnSizes.SetColumnSize(_resizingColumn.Value, ref width))
                {
                    OnColumnSizesChanged();
                    if (_model != null)
                    {
                        _model.ColumnWidthChanged(_resizingColumn.Value, width);
                    }
                }
            }
            else
            {
                // With no resize in progress, the cursor only previews whether the pointer is over
                // a column edge.
                var overEdge = GetResizingColumn(pt) != -1;
                Cursor = overEdge ? Cursors.SizeWE : Cursors.Arrow;
            }

            if (HitDragFillHandle(pt))
            {
                Cursor = Cursors.Cross;
            }

            // Selection follows the pointer only while the pointer is inside the scrollable area.
            // Once GetDragScrollAutoDelta reports a nonzero delta, the drag timer takes over and
            // extends the selection as it scrolls.
            if (IsDragSelection(cell))
            {
                var (deltaX, deltaY) = GetDragScrollAutoDelta(pt);
                if (deltaX == 0.0 && deltaY == 0.0)
                {
                    SetSelectedRange(_dragStartCell, cell, true);
                }
            }

            SetHover(cell);

            var region = HitActiveRegion(pt);
            // The region under the pointer is compared by reference with _currentHoverRegion,
            // which this handler does not update. Any difference requests a redraw.
            if (!ReferenceEquals(region, _currentHoverRegion))
            {
                _Invalidate();
            }
        }

        HandleMouseMoveTooltip();
        base.OnMouseMove(e);
    }
    protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
    {
        // While editing, double-clicks belong to the editor and neither open a second edit nor
        // resize columns.
        if (IsEditing)
        {
            e.Handled = true;
            return;
        }
        if (HitDragFillHandle(ScaleToDevice(e.GetPosition(image))))
        {
            e.Handled = true;
            return;
        }
        // A double-click within one second of finishing a column resize auto-sizes that column. If
        // the selection contains the column, every column the selection spans is auto-sized.
        // _lastResizingColumn is cleared afterwards, so a further click does not repeat the
        // auto-size.
        if (e.ChangedButton == MouseButton.Left && _lastResizingColumn.HasValue
            && DateTime.Now - _lastResizingColumnSet < TimeSpan.FromSeconds(1))
        {
            var column = _lastResizingColumn.Value;
            var sized = false;
            _lastDblClickResize = DateTime.Now;
            if (_gridSelection.ContainsColumn(column))
            {
                sized = AutoSizeColumns(_gridSelection.Bounds.LeftColumn, _gridSelection.Bounds.RightColumn) > 0;
            }
            else
            {
                sized = AutoSizeColumns(column, column) > 0;
            }

            if (sized)
            {
                using (CreateInvalidationContext())
                {
                    OnColumnSizesChanged();
                }
            }

            _lastResizingColumn = null;
            return;
        }
        else if (e.ChangedButton == MouseButton.Left && !_lastResizingColumn.HasValue)
        {
            // A double-click on a cell first offers the model a DoubleClick command. When the
            // model does not claim it, the inline editor opens in overwrite mode;
            // ShowInlineCellEditor ignores headers and Empty.
            var pt = ScaleToDevice(e.GetPosition(image));
            var cell = GetCellAddress(pt);
            var commandParameter = HitActiveRegion(pt)?.CommandParameter;
            if (!HandleCommand(CommandAction.DoubleClick, cell, commandParameter))
            {
                ShowInlineCellEditor(cell, true);
                e.Handled = true;
            }
        }

        base.OnMouseDoubleClick(e);
    }

    protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
    {
        // A pending drag fill is committed on release. FinishDragFill also stops the drag timer
        // and releases mouse capture.
        if (_dragFillActive)
        {
            FinishDragFill(true);
        }

        // Ending a drag selection stops the auto-scroll timer and releases the capture taken in
        // SelectFromPointer.
        if (!_dragStartCell.IsEmpty)
        {
            _dragStartCell = Cell.Empty;
            _dragTimer.IsEnabled = false;

            _lastResizingColumn = null;
            ReleaseMouseCapture();
        }

        // The finished resize is stored with its end time, so a double-click that arrives within
        // one second can auto-size the same column.
        if (_resizingColumn != null)
        {
            _lastResizingColumnSet = DateTime.Now;
            _lastResizingColumn = _resizingColumn;

            _resizingColumn = null;
            _resizingColumnOrigin = null;
            _resizingColumnStartSize = null;

            ReleaseMouseCapture();
        }

        base.OnMouseLeftButtonUp(e);
    }

    protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
    {
        var pt = ScaleToDevice(e.GetPosition(image));
        var cell = GetCellAddress(pt);
        // A right-click inside the current selection leaves the selection unchanged. A right-click
        // outside it selects only the clicked cell.
        if (!_gridSelection.IsCellSelected(cell))
        {
            using (CreateInvalidationContext())
            {
                SetSelectedRange(cell, cell, true);
            }
        }
        base.OnMouseRightButtonDown(e);
    }
    protected override void OnMouseLeave(MouseEventArgs e)
    {
        using (CreateInvalidationContext())
        {
            ClearAxisHover();
        }
        base.OnMouseLeave(e);
    }
    protected override void OnLostMouseCapture(MouseEventArgs e)
    {
        // Losing capture during a drag fill cancels the fill, which restores the selection the
        // fill started from.
        if (_dragFillActive)
        {
            FinishDragFill(false);
        }
        base.OnLostMouseCapture(e);
    }
    protected override void OnContextMenuOpening(ContextMenuEventArgs e)
    {
        if (IsEditing)
        {
            e.Handled = true;
            return;
        }

        // Context-menu coordinates are scaled like mouse positions. Only headers get a menu of
        // their own; for body cells the event goes on to the base handler unhandled.
        var pt = ScaleToDevice(new Point(e.CursorLeft, e.CursorTop));
        var cell = GetCellAddress(pt);

        ContextMenu contextMenu = null;
        if (cell.IsColumnHead)
        {
            contextMenu = ColumnContextMenu;
        }
        else if (cell.IsRowHead)
        {
            contextMenu = RowContextMenu;
        }

        if (contextMenu != null)
        {
            contextMenu.PlacementTarget = this;
            contextMenu.IsOpen = true;
            e.Handled = true;
        }

        base.OnContextMenuOpening(e);
    }
    private void Grid_ImageResized(object sender, SizeChangedEventArgs e)
    {
        using (CreateInvalidationContext())
        {
            Grid_UpdateSize();
        }
    }

    private void imagePaintSurface(object sender, SKPaintSurfaceEventArgs e)
    {
        // Each Skia paint pass hands the whole canvas to the renderer at its pixel size.
        _renderer.RenderGrid(e.Surface.Canvas, e.Info.Width, e.Info.Height);
    }

    private void imageMouseWheel(object sender, MouseWheelEventArgs e)
    {
        // Ctrl+wheel steps the font by one point per event, whatever the delta size. Shift+wheel
        // scrolls horizontally by half the delta, so 120 moves 60 px left. A plain wheel scrolls
        // rows by delta over line height, so 120 with 20 px lines moves 6 rows up.
        if (ControlPressed)
        {
            var newFontSize = GetFontSizePoints();
            if (e.Delta > 0)
            {
                ++newFontSize;
            }
            if (e.Delta < 0)
            {
                --newFontSize;
            }

            SetFontSizePoints(newFontSize);
        }
        else if (ShiftPressed)
        {
            hscroll.Value += e.Delta / 2.0 * -1;
        }
        else
        {
            vscroll.Value += e.Delta / _renderer.SingleLineHeight * -1;
        }
    }
    private void imageHorizontalMouseWheel(object sender, RoutedEventArgs e)
    {
        if (e is not MouseHorizontalWheelEventArgs horizontalWheelEventArgs)
        {
            return;
        }

        // A negative horizontal delta scrolls right by one SmallChange, which
        // Scrollbars_UpdateRanges sets to a twentieth of the scroll area width.
        if (horizontalWheelEventArgs.HorizontalDelta < 0)
        {
            hscroll.Value += hscroll.SmallChange;
        }
        if (horizontalWheelEventArgs.HorizontalDelta > 0)
        {
            hscroll.Value -= hscroll.SmallChange;
        }
    }

    private void imageKeyDown(object sender, KeyEventArgs e)
    {
        // Escape during a drag fill cancels the fill and consumes the key before any cursor
        // handling runs.
        if (e.Key == Key.Escape && _dragFillActive)
        {
            FinishDragFill(false);
            e.Handled = true;
            return;
        }
        using (CreateInvalidationContext())
        {
            // The first key pressed with Shift held anchors the range at the current cell, and
            // later presses extend from that anchor. Tab or any key without Shift clears the
            // anchor, so Shift+Tab moves without extending.
            if (ShiftPressed && e.Key != Key.Tab)
            {
                if (_shiftDragStartCell.IsEmpty)
                {
                    _shiftDragStartCell = _currentCell;
                }
            }
            else
            {
                _shiftDragStartCell = Cell.Empty;
            }

            HandleCursorMove(e);
            // Enter opens an editor only when no modifier is held. The current cell is clipped
            // into the grid first. A body cell, or a current cell on a row header, goes to the
            // cell editor; a current cell on a column header opens the header text editor.
            if (e.Key == Key.Return || e.Key == Key.Enter)
            {
                if (!NoModifiersPressed)
                {
                    return;
                }

                var cell = _currentCell.ClipToRect(_modelColumnCount, _modelRowCount);
                if (cell.IsCell || _currentCell.IsRowHead)
                {
                    ShowInlineCellEditor(cell, true);
                }
                else if (_currentCell.IsColumnHead)
                {
                    ShowInlineColumnEditor(_currentCell.Column);
                }
            }
        }
    }
    private void imageTextInput(object sender, TextCompositionEventArgs e)
    {
        // Typed text opens the editor in append mode with the text as its starting value. A single
        // space is accepted, but other whitespace-only text and single characters below space are
        // ignored.
        var current = _currentCell.ClipToRect(_modelColumnCount, _modelRowCount);
        if (!current.IsCell)
        {
            return;
        }

        if (e.Text == null)
        {
            return;
        }
        if (e.Text != " " && string.IsNullOrEmpty(e.Text.Trim()))
        {
            return;
        }
        if (e.Text.Length == 1 && e.Text[0] < ' ')
        {
            return;
        }
        ShowInlineCellEditor(current, false, e.Text);
    }

    private void imageMouseDown(object sender, MouseButtonEventArgs e)
    {
        Keyboard.Focus(image);
    }
    private void imageMouseEnter(object sender, MouseEventArgs e)
    {
        // Horizontal wheel events are hooked only while the pointer is over the image. They are
        // unhooked on leave, which also hides any pending tooltip.
        MouseHorizontalWheelEnabler.AddMouseHorizontalWheelHandler(image, imageHorizontalMouseWheel);
    }
    private void imageMouseLeave(object sender, MouseEventArgs e)
    {
        MouseHorizontalWheelEnabler.RemoveMouseHorizontalWheelHandler(image, imageHorizontalMouseWheel);
        HideTooltip();
    }
    private void hscroll_Scroll(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
        using (CreateInvalidationContext())
        {
            // The horizontal offset is measured past the frozen band, so FrozenSize plus the
            // offset maps to the first scrollable column index. NotifyColumnScroll then reports
            // the new offset to the model.
            FirstVisibleColumnScrollableIndex = _columnSizes.GetIndexFromPosition(_columnSizes.FrozenSize + hscroll.Value);
            UpdateVisibleRange();
            _Invalidate();
            NotifyColumnScroll();
        }
    }
    private void vscroll_Scroll(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
        // WriteVerticalScroll sets this flag while it writes the value, so its own writes do not
        // re-enter EnsureRowVisible.
        if (_writingScrollBar)
        {
            return;
        }
        // The vertical bar counts rows, so its rounded value is the new first scrollable row.
        EnsureRowVisible((int)Math.Round(vscroll.Value));
    }

    #endregion

    #region Timer event handlers

    /// <summary>Advances the drag-selection or drag-fill target while dragging past the visible grid edge.</summary>
    private void _dragTimer_Tick(object sender, EventArgs e)
    {
        // Fires every 50 ms while a drag is active. A drag fill scrolls and retargets on every
        // tick; a selection drag does nothing until the pointer leaves the scrollable area.
        var mousePos = ScaleToDevice(Mouse.GetPosition(image));
        var (deltaX, deltaY) = GetDragScrollAutoDelta(mousePos);

        if (_dragFillActive)
        {
            if (deltaY != 0.0)
            {
                vscroll.Value += deltaY;
            }
            if (deltaX != 0.0)
            {
                hscroll.Value += deltaX;
            }

            using (CreateInvalidationContext())
            {
                UpdateDragFill(mousePos);
            }
            return;
        }

        if (deltaX == 0.0 && deltaY == 0.0)
        {
            return;
        }

        using (CreateInvalidationContext())
        {
            var cell = GetCellAddressUnbounded(mousePos);

            if (deltaY != 0.0)
            {
                vscroll.Value += deltaY;
            }
            if (deltaX != 0.0)
            {
                hscroll.Value += deltaX;
            }

            int column;
            if (deltaX != 0.0)
            {
                var firstVisibleColumn = FirstVisibleColumnScrollableIndex;
                // While scrolling horizontally, the target column is kept at or after the first
                // visible scrollable column. A drag that started on a column header keeps row -1,
                // so the selection stays whole columns.
                column = Math.Max(cell.Column, firstVisibleColumn);
                var position = _dragStartCell.IsColumnHead ? new Cell(column, -1) : new Cell(column, cell.Row);
                SetSelectedRange(_dragStartCell, position, true);
            }
            else
            {
                // Scrolling up selects to the top visible row, and scrolling down to the bottom
                // visible row. For example, first row 40 with 25 visible rows gives 40 or 64. A
                // row-header drag keeps column -1.
                var firstVisibleRow = (int)Math.Round(vscroll.Value);
                var row = deltaY < 0 ? firstVisibleRow : firstVisibleRow + _rowSizes.VisibleRowCount - 1;

                var position = _dragStartCell.IsRowHead ? new Cell(-1, row) : new Cell(cell.Column, row);
                SetSelectedRange(_dragStartCell, position, true);
            }
        }
    }
    private void _tooltipTimer_Tick(object sender, EventArgs e)
    {
        // Opens the tooltip once after the delay, then stops the timer so it does not fire again.
        _tooltip.IsOpen = true;
        _tooltipTimer.IsEnabled = false;
    }
    #endregion

}
