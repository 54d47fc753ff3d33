/*
 * Computes the drag-fill handle rectangle and exposes hover, active-region and drag-fill state
 * that callers read while drawing. The handle rectangle comes from the current selection, scroll
 * offsets and drag-fill direction. It is Rect.Empty whenever no handle should be drawn or hit, and
 * HitDragFillHandle and TryBeginDragFill rely on that.
 */
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.GridRender;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Interface;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Support;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;

namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid;

/// <summary>
/// Drawing, overlays, and the grid-to-control interface members.
/// </summary>
partial class TextGridControl
{
#region Geometry

    public Rect GetDragFillHandleRect()
    {
        // There is no handle when drag fill is off, the grid is read-only or editing, or no model
        // is set. Empty, whole-grid and whole-row selections have no handle either.
        if (!IsDragFillEnabled || IsReadOnly || IsEditing || _model == null)
        {
            return Rect.Empty;
        }
        if (_gridSelection.IsEmpty() || _gridSelection.IsAll() || _gridSelection.IsRows())
        {
            return Rect.Empty;
        }

        var bounds = _gridSelection.Bounds;
        if (bounds.IsEmpty() || bounds.RightColumn < 0 || bounds.BottomRow < 0)
        {
            return Rect.Empty;
        }
        if (bounds.BottomRow >= _modelRowCount)
        {
            return Rect.Empty;
        }

        // During a Left or Up fill the handle moves to the left or top edge of the block.
        var onLeft = _dragFillActive && _dragFillDirection == DragFillDirection.Left;
        var onTop = _dragFillActive && _dragFillDirection == DragFillDirection.Up;

        var column = onLeft ? bounds.LeftColumn : bounds.RightColumn;
        if (column < 0 || column >= _modelColumnCount)
        {
            return Rect.Empty;
        }

        // The handle trails the selection's trailing edge, off the left edge for a Left drag.
        var cx = onLeft ? GetColumnLeft(column) : GetColumnLeft(column) + _columnSizes.GetColumnSize(column);
        var frozenWidth = RowHeaderWidth + _columnSizes.FrozenSize;
        // A scrolled column whose edge lies behind the frozen band, or an edge outside the grid
        // width, hides the handle.
        if (column >= _columnSizes.FrozenCount && cx <= frozenWidth)
        {
            return Rect.Empty;
        }
        if (cx < RowHeaderWidth || cx > GridAreaWidth)
        {
            return Rect.Empty;
        }

        double cy;
        if (_gridSelection.IsColumns())
        {
            // A column selection puts the handle on the header band for Up, otherwise at the grid bottom.
            cy = onTop ? ColumnHeaderHeight : GridAreaHeight;
        }
        else if (onTop)
        {
            if (!IsRowInView(bounds.TopRow))
            {
                return Rect.Empty;
            }
            cy = GetRowTop(bounds.TopRow);
            if (cy < ColumnHeaderHeight || cy > GridAreaHeight)
            {
                return Rect.Empty;
            }
        }
        else
        {
            if (!IsRowInView(bounds.BottomRow))
            {
                return Rect.Empty;
            }
            cy = GetRowTop(bounds.BottomRow) + _rowSizes.GetSizeByRealIndex(bounds.BottomRow);
            if (cy < ColumnHeaderHeight || cy > GridAreaHeight)
            {
                return Rect.Empty;
            }
        }
        // A bottom-edge handle never sits on the column band.
        if (!onTop && cy <= ColumnHeaderHeight)
        {
            return Rect.Empty;
        }

        // A 7 px square centered on the corner. For example, a corner at (300, 120) gives (296.5,
        // 116.5) with size 7 × 7.
        const double handleSize = 7;
        return new Rect(cx - handleSize / 2.0, cy - handleSize / 2.0, handleSize, handleSize);
    }

    public bool IsDragFillSourceCell(int row, int column)
    {
        if (!_dragFillActive || _dragFillSource == null)
        {
            return false;
        }
        // True only during an active fill; Contains takes the column first.
        return _dragFillSource.Bounds.Contains(column, row);
    }
    #endregion

    #region Presenter events

    public int? MouseOverColumnHeader => _mouseOverColumnHeader;

    public int? MouseOverRowHeader => _mouseOverRowHeader;

    public int? MouseOverRow => _mouseOverRow;

    public int? MouseOverColumn => _mouseOverColumn;

    public Point? MouseCursorPoint => _mouseCursorPoint;

    public List<ActiveRegion> CurrentCellActiveRegions => _currentCellActiveRegions;

    /// <summary>
    /// OnMouseMove compares the region under the pointer with this value to decide whether to
    /// redraw.
    /// </summary>
    public ActiveRegion CurrentHoverRegion
    {
        get => _currentHoverRegion;
        set => _currentHoverRegion = value;
    }

    /// <summary>
    /// HandleMouseMoveTooltip reads this to show a cell's tooltip when its text was drawn trimmed.
    /// </summary>
    public bool MouseOverCellIsTrimmed
    {
        get => _mouseOverCellIsTrimmed;
        set => _mouseOverCellIsTrimmed = value;
    }
    #endregion
}
