/*
 * Tracks the widths and left positions of grid columns, keying widths by each column's ID so
 * explicit widths follow a column when it moves. SyncColumns rebuilds the display-order ID map
 * from the presenters. The width and bound setters raise a dirty flag, and UpdateSizes then lazily
 * recomputes every position, the frozen and scrollable totals, and an end-position table used to
 * find a column by x coordinate. Columns up to FrozenIndex form a block on the left, which
 * CheckFrozenSize switches off when it does not fit the viewport. Incoming widths are snapped to
 * multiples of ScaleX.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Runtime.CompilerServices;

using WelmeLio.Core.Extensions;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Interface;

namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Support;

public class SeriesSizesColumn
{
    private bool _freezeEnabled = true;
    /// <summary>
    /// Raised by any change to widths, bounds, scale, freezing or the column set; position and
    /// total reads go through UpdateSizes, which clears it.
    /// </summary>
    private bool _updateSizes;
    private double _defaultSize;
    private int? _frozenIndex;
    private double _frozenSize;
    private double _mutableSize;

    /// <summary>
    /// Display index to column ID; together with _columnSizes this turns a display index into its
    /// SizeItemColumn.
    /// </summary>
    private readonly List<uint> _indexeIDMap = [];
    private readonly Dictionary<uint, SizeItemColumn> _columnSizes = [];
    /// <summary>
    /// End position of each column by display index, ascending while widths are non-negative,
    /// searched by GetIndexFromPosition.
    /// </summary>
    private readonly List<double> _positionLookup = [];

    private const double COLUMN_MAX_SIZE = 10;
    private const double COLUMN_MIN_SIZE = 4000;

    private double _scaleX = 1.0;
    /// <summary>
    /// The bounds start at 10 and 4000, and the setters clamp every later value into that range.
    /// </summary>
    private double _minSize = COLUMN_MAX_SIZE;
    private double _maxSize = COLUMN_MIN_SIZE;

    /// <summary>
    /// Rounds to the nearest multiple of ScaleX using Math.Round's default to-even midpoint rule:
    /// with ScaleX 1.25, 10.4 gives 8 × 1.25 = 10.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal double AlignToPixel(double value) => Math.Round(value / _scaleX) * _scaleX;

    public double ScaleX
    {
        get => _scaleX;
        set
        {
            // Scales below 1 are raised to 1. Default, min and max are re-snapped to the new step
            // here, but explicit column widths are not; TrimSizes does that.
            value = Math.Max(value, 1);
            if (!Equals(_scaleX, value))
            {
                _scaleX = value;
                _defaultSize = AlignToPixel(_defaultSize);
                _minSize = AlignToPixel(_minSize);
                _maxSize = AlignToPixel(_maxSize);
                _updateSizes = true;
            }
        }
    }

    public double DefaultSize
    {
        get => _defaultSize;

        set
        {
            value = AlignToPixel(value);
            if (!Equals(_defaultSize, value))
            {
                _defaultSize = value;
            }
        }
    }

    public double MinSize
    {
        get => _minSize;
        set
        {
            value = AlignToPixel(value);
            // Kept at or below the current maximum and then inside 10..4000, so with MaxSize 300 a
            // request for 500 becomes 300.
            value = Math.Min(_maxSize, value);
            value = Math.Max(COLUMN_MAX_SIZE, value);
            value = Math.Min(COLUMN_MIN_SIZE, value);
            if (!Equals(_minSize, value))
            {
                _minSize = value;
                _updateSizes = true;
            }
        }
    }

    public double MaxSize
    {
        get => _maxSize;
        set
        {
            value = AlignToPixel(value);
            value = Math.Max(_minSize, value);
            value = Math.Max(COLUMN_MAX_SIZE, value);
            value = Math.Min(COLUMN_MIN_SIZE, value);
            if (!Equals(_maxSize, value))
            {
                _maxSize = value;
                _updateSizes = true;
            }
        }
    }

    public int Count => _indexeIDMap.Count;

    public int? FrozenIndex
    {
        get => _frozenIndex;
        set
        {
            if (!Equals(_frozenIndex, value))
            {
                _frozenIndex = value;
                _updateSizes = true;
            }
        }
    }

    public int FrozenCount
    {
        get
        {
            if (_frozenIndex == null)
            {
                return 0;
            }
            if (!_freezeEnabled)
            {
                return 0;
            }
            return (int)_frozenIndex + 1;
        }
    }

    public double FrozenSize
    {
        get
        {
            UpdateSizes();
            return _freezeEnabled ? _frozenSize : 0;
        }
    }

    public int MutableCount
    {
        get
        {
            if (_frozenIndex == null)
            {
                return _indexeIDMap.Count;
            }
            // With freezing switched off, FrozenCount is 0 and every column counts as scrollable.
            return _indexeIDMap.Count - FrozenCount;
        }
    }

    public double MutableSize
    {
        get
        {
            UpdateSizes();
            return _mutableSize;
        }
    }

    /// <summary>
    /// FrozenSize is evaluated first and runs UpdateSizes, so the _mutableSize read after it is
    /// current.
    /// </summary>
    public double TotalSize => FrozenSize + _mutableSize;

    public void SyncColumns(int columnCount, Func<int, ICellPresenter> funcGetColumn)
    {
        // IDs not reported again by the new column set are left in this set and removed from the
        // size table after the loop.
        HashSet<uint> keyRemaning = [.. _columnSizes.Select(kvp => kvp.Key)];
        _indexeIDMap.Clear();
        _positionLookup.Clear();
        for (int i = 0; i < columnCount; i++)
        {
            uint key = funcGetColumn(i).ColumnID;
            _indexeIDMap.Add(key);
            _ = keyRemaning.Remove(key);
            if (!_columnSizes.TryGetValue(key, out var sizeItem))
            {
                sizeItem = new SizeItemColumn(this) { ModelIndex = i, Position = -1 };
                _columnSizes.Add(key, sizeItem);
            }
            // An existing entry keeps its width and only takes the new display index. If two
            // columns report the same ID, both indexes share one entry, which holds the later
            // index.
            sizeItem.ModelIndex = i;
            // Placeholder, so that UpdateSizes can write end positions by index.
            _positionLookup.Add(0);
        }
        foreach (uint key in keyRemaning)
        {
            _ = _columnSizes.Remove(key);
        }
        _updateSizes = true;
    }

    public bool SetColumnSize(int columnIndex, ref double size)
    {
        bool result = false;
        var columSize = ColumnToSize(columnIndex);
        if (columSize != null)
        {
            // SizeItemColumn also clamps the stored width to MinSize..MaxSize, so size is written
            // back to report the width actually applied. The method returns false for an index out
            // of range or an unchanged width.
            size = AlignToPixel(size);
            if (!columSize.SizeSet || columSize.Size != size)
            {
                columSize.Size = size;
                size = columSize.Size;
                _updateSizes = true;
                result = true;
            }
        }
        return result;
    }

    public bool CheckColumnSize(int columnIndex, double maxColumnWidth, ref double size)
    {
        bool result = false;
        SizeItemColumn columnSize = ColumnToSize(columnIndex);
        if (columnSize != null)
        {
            maxColumnWidth = AlignToPixel(maxColumnWidth);
            // Only explicit widths wider than the limit are shrunk; columns still on the default
            // width are left alone.
            if (columnSize.SizeSet && columnSize.Size > maxColumnWidth)
            {
                columnSize.Size = maxColumnWidth;
                size = columnSize.Size;
                _updateSizes = true;
                result = true;
            }
        }
        return result;
    }

    /// <summary>
    /// Runs lazily: a width is applied only as the caller enumerates the result, which yields each
    /// changed column's display index and applied width. IDs not in the current column set are
    /// skipped.
    /// </summary>
    public IEnumerable<Tuple<int, double>> SetColumnSizes(Dictionary<uint, double> columnSizes)
    {
        foreach (var col in columnSizes)
        {
            if (_columnSizes.TryGetValue(col.Key, out var size))
            {
                double width = AlignToPixel(col.Value);
                if (!size.SizeSet || size.Size != width)
                {
                    size.Size = width;
                    _updateSizes = true;
                    yield return new Tuple<int, double>(size.ModelIndex, size.Size);
                }
            }
        }
    }

    /// <summary>
    /// Re-snaps explicit widths to the current ScaleX and returns how many changed. Every index is
    /// expected to map to an entry, which SyncColumns sets up.
    /// </summary>
    public int TrimSizes()
    {
        int changeCount = 0;
        for (int i = 0; i < _indexeIDMap.Count; i++)
        {
            var size = ColumnToSize(i);
            if (size.SizeSet)
            {
                var o = size.Size;
                size.Size = AlignToPixel(o);
                if (o != size.Size)
                {
                    _updateSizes = true;
                    changeCount++;
                }
            }
        }

        return changeCount;
    }

    public bool ColumnSizeSet(int columnIndex)
    {
        var columnSize = ColumnToSize(columnIndex);
        return columnSize != null && columnSize.SizeSet;
    }

    public double GetColumnSize(int columnIndex)
    {
        UpdateSizes();
        var columnSize = ColumnToSize(columnIndex);
        return columnSize?.Size ?? DefaultSize;
    }

    public double GetColumnPosition(int columnIndex)
    {
        UpdateSizes();
        var columnSize = ColumnToSize(columnIndex);
        return columnSize != null ? columnSize.Position : -1;
    }

    public int GetIndexFromPosition(double position)
    {
        UpdateSizes();
        // The search runs over end positions. An exact hit on a column's right edge returns that
        // column; otherwise the complement gives the first column ending after position. Widths
        // 100 and 50 give [100, 150], so 120 yields 1, 100 yields 0 and 200 yields 2, which equals
        // Count.
        int index = _positionLookup.BinarySearch(position);
        if (index < 0)
        {
            index = ~index;
        }
        return index;
    }

    public bool CheckFrozenSize(double viewportWidth)
    {
        UpdateSizes();
        // Freezing is allowed only while the frozen block is narrower than the viewport. No
        // rebuild is flagged, because UpdateSizes splits the columns by FrozenIndex alone.
        _freezeEnabled = _frozenSize < viewportWidth;
        return _freezeEnabled;
    }

    public int GetVisibleScrollableCount(double position, double viewportWidth)
    {
        int scrollIndex = GetIndexFromPosition(position);
        int scrollCount = 0;
        UpdateSizes();
        while (scrollIndex < Count)
        {
            var columnSize = ColumnToSize(scrollIndex);
            if (columnSize != null)
            {
                // Counts from the column under position until a column starts more than
                // viewportWidth plus the frozen width to the right of position.
                if ((columnSize.Position - position) > viewportWidth + FrozenSize)
                {
                    break;
                }
            }
            scrollIndex++;
            scrollCount++;
        }

        return scrollCount;
    }

    public double? GetScrollDelta(int realIndex, double position, double viewportWidth)
    {
        if (realIndex < 0)
        {
            return null;
        }
        if (realIndex < FrozenCount)
        {
            return null;
        }
        UpdateSizes();
        var columnSize = ColumnToSize(realIndex);
        if (columnSize != null)
        {
            // Positions include the frozen block, so subtracting position and FrozenSize gives the
            // column's offset in the scrollable area. A negative offset is returned as it is,
            // scrolling left to the column's left edge.
            if ((columnSize.Position - position - FrozenSize) < 0)
            {
                return columnSize.Position - position - FrozenSize;
            }
            // With FrozenSize 50, position 0, viewport 300 and a column at 400 of width 100, the
            // end offset 450 passes 300, so the delta is 450 - 300 = 150, which aligns the right
            // edges. A column at least as wide as the viewport is aligned by its left edge
            // instead. Null means no scroll is needed.
            if ((columnSize.EndPosition - position - FrozenSize) >= viewportWidth)
            {
                if (columnSize.Size >= viewportWidth)
                {
                    return columnSize.Position - position - FrozenSize;
                }
                return columnSize.EndPosition - position - FrozenSize - viewportWidth;
            }
        }
        return null;
    }

    public bool IsVisible(int realIndex, double scrollPosition, double viewportWidth)
    {
        if (realIndex < 0)
        {
            return false;
        }
        if (realIndex < FrozenCount)
        {
            return true;
        }
        UpdateSizes();
        var columnSize = ColumnToSize(realIndex);
        if (columnSize != null)
        {
            double positionLeft = columnSize.Position - FrozenSize - scrollPosition;
            double positionRight = columnSize.EndPosition - FrozenSize - scrollPosition;

            // Counts as visible when either edge falls inside the scrollable area, or the column
            // spans it.
            if (positionLeft.IsWithin(0, viewportWidth) || positionRight.IsWithin(0, viewportWidth)
                || (positionLeft < 0 && positionRight > viewportWidth))
            {
                return true;
            }
        }

        return false;
    }

    private void UpdateSizes()
    {
        if (!_updateSizes)
        {
            return;
        }
        SizeItemColumn sizeItemCol;
        double positionCur = 0;
        _updateSizes = false;
        _frozenSize = 0;
        _mutableSize = 0;
        // Lays the columns out from 0, each column's end becoming the next one's start. A null
        // FrozenIndex acts as -1, so every column is then scrollable.
        for (int i = 0; i < _indexeIDMap.Count; i++)
        {
            sizeItemCol = ColumnToSize(i);
            sizeItemCol.Position = positionCur;
            _positionLookup[i] = positionCur + sizeItemCol.Size;
            if (i > _frozenIndex.GetValueOrDefault(-1))
            {
                _mutableSize += sizeItemCol.Size;
            }
            else
            {
                _frozenSize += sizeItemCol.Size;
            }
            positionCur = sizeItemCol.EndPosition;
        }
    }

    private SizeItemColumn ColumnToSize(int columnIndex)
    {
        // Returns null for an index out of range or an ID missing from the size table.
        if (columnIndex < 0 || columnIndex >= _indexeIDMap.Count)
        {
            return null;
        }
        uint key = _indexeIDMap[columnIndex];
        return _columnSizes.TryGetValue(key, out var res) ? res : null;
    }
}
