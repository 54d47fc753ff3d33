/*
 * Lays out variable-height rows for a virtualised grid. Each row's height is CalculateRowHeight
 * applied to the row's line count, which RowLineCountCollection measures and caches. The rows up
 * to the frozen index form a block laid out from the top. Of the scrollable rows, only those from
 * the first visible index down to the bottom of the viewport are laid out, into SizeItemRow
 * entries with parallel index and top-position lists for binary search. Two dirty flags make
 * UpdateFrozenSizes and UpdateMutableSizes rebuild on the next query, and BuildMutableIndex must
 * supply the first visible index and viewport height before the scrollable layout holds any rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Runtime.CompilerServices;

using WelmeLio.Core.Extensions;

namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Support;

public class SeriesSizesRow
{
    private readonly RowLineCountCollection _lineCountCollection = new();

    private bool _freezeEnabled = true;
    private int? _frozenModelIndex;
    private double _frozenSize;
    private Func<int, double> _calculateRowHeight;

    private int _totalRowCount;
    private readonly List<SizeItemRow> _frozenItems = [];

    private readonly List<SizeItemRow> _mutableItems = [];
    /// <summary>
    /// Top positions and mutable indexes of the laid-out rows, parallel to _mutableItems and
    /// ascending, so a binary search on them gives a list position.
    /// </summary>
    private readonly List<double> _mutablePositions = [];
    private readonly List<int> _mutableIndexes = [];
    private bool _updateMutalSizes;
    private bool _updateFrozenSizes;
    private int _firstVisibleIndex = -1;
    /// <summary>
    /// Starts at -1, so the scrollable layout stays empty until BuildMutableIndex supplies a
    /// height.
    /// </summary>
    private double _viewportHeight = -1;

    public SeriesSizesRow(Func<int, double> calculateRowHeight)
    {
        _calculateRowHeight = calculateRowHeight;
    }

    public int TotalRowCount
    {
        get => _totalRowCount;
        set => _totalRowCount = value;
    }
    public int MaxLineCount
    {
        get => _lineCountCollection.MaxLineCount;

        private set
        {
            if (!Equals(_lineCountCollection.MaxLineCount, value))
            {
                _lineCountCollection.MaxLineCount = value;
                _updateFrozenSizes = true;
                _updateMutalSizes = true;
            }
        }
    }

    public int VisibleRowCount
    {
        get
        {
            UpdateMutableSizes();
            return _mutableIndexes.Count;
        }
    }

    /// <summary>
    /// Rows the viewport would hold at one line each: 200 / 18 rounds up to 12.
    /// </summary>
    public int VisibleRowCountSingle => (int)Math.Ceiling(_viewportHeight / _calculateRowHeight(1));

    public int ExpandedRowCount
    {
        get
        {
            UpdateMutableSizes();
            return _lineCountCollection.TotalExtraLines;
        }
    }

    public int ScrollCount => _totalRowCount - FrozenCount;

    public int FrozenCount
    {
        get
        {
            if (_frozenModelIndex == null)
            {
                return 0;
            }
            if (!_freezeEnabled)
            {
                return 0;
            }
            return (int)_frozenModelIndex + 1;
        }
    }

    public double FrozenSize
    {
        get
        {
            UpdateFrozenSizes();
            return _freezeEnabled ? _frozenSize : 0;
        }
    }

    public Func<int, int, int> MeasureRowLines
    {
        get => _lineCountCollection.MeasureRowLines;

        set
        {
            if (!Equals(_lineCountCollection.MeasureRowLines, value))
            {
                _lineCountCollection.MeasureRowLines = value;
                _updateFrozenSizes = true;
                _updateMutalSizes = true;
            }
        }
    }

    public Func<int, double> CalculateRowHeight
    {
        get => _calculateRowHeight;
        set
        {
            if (!Equals(_calculateRowHeight, value))
            {
                _calculateRowHeight = value;
                _updateFrozenSizes = true;
                _updateMutalSizes = true;
            }
        }
    }

    public void Clear()
    {
        _lineCountCollection.Clear();
        _mutableItems.Clear();
        _mutablePositions.Clear();
        _mutableIndexes.Clear();
        _frozenItems.Clear();
        _updateFrozenSizes = true;
        _updateMutalSizes = true;
    }

    public void BuildMutableIndex(int firstVisibleIndex, double viewportHeight, double maxLineHeightPerc)
    {
        if (!Equals(_firstVisibleIndex, firstVisibleIndex))
        {
            _firstVisibleIndex = firstVisibleIndex;
            _updateMutalSizes = true;
        }
        if (!Equals(_viewportHeight, viewportHeight))
        {
            _viewportHeight = viewportHeight;
            _updateMutalSizes = true;
        }
        // The line cap follows the viewport and is never below 2: 12 single-line rows at 0.5 give
        // 6. The collection then holds it within 1..50 and clears its cache when it changes.
        int maxLineHeightCalc = (int)(VisibleRowCountSingle * maxLineHeightPerc);
        MaxLineCount = Math.Max(2, maxLineHeightCalc);
    }

    public void SetFrozenRow(int? frozen)
    {
        if (_frozenModelIndex != frozen)
        {
            _frozenModelIndex = frozen;
            _updateFrozenSizes = true;
            _updateMutalSizes = true;
        }
    }

    public bool CheckFrozenSize(double viewportHeight)
    {
        UpdateFrozenSizes();
        // A frozen block as tall as the viewport disables freezing. FrozenCount then drops to 0,
        // which shifts every scrollable row's real index, so the scrollable layout is rebuilt.
        bool enableFreeze = _frozenSize < viewportHeight;
        if (_freezeEnabled != enableFreeze)
        {
            _freezeEnabled = enableFreeze;
            _updateMutalSizes = true;
        }
        return _freezeEnabled;
    }

    public int GetIndexOnPosition(double position)
    {
        UpdateMutableSizes();
        // When the position is not found, the complement minus one is the last row whose top is at
        // or above it: tops [0, 18, 54] with position 30 give 2 - 1 = 1. Positions above the first
        // row give -1, and positions below the last row map to the last row.
        int index = _mutablePositions.BinarySearch(position);
        if (index < 0)
        {
            index = ~index;
            index--;
        }
        if (index >= 0 && index < _mutableItems.Count)
        {
            return _mutableItems[index].MutableIndex;
        }
        return -1;
    }

    public int GetFrozenIndexOnPosition(double position)
    {
        UpdateFrozenSizes();
        foreach (var item in _frozenItems)
        {
            // Both edges are inclusive, so a position on a shared edge matches the upper row.
            if (position >= item.Position && position <= item.EndPosition)
            {
                return item.FrozenIndex;
            }
        }
        return -1;
    }

    public double GetSizeSum(int startMutableIndex, int endMutableIndex)
    {
        UpdateMutableSizes();
        int indexStart = _mutableIndexes.BinarySearch(startMutableIndex);
        int indexEnd = _mutableIndexes.BinarySearch(endMutableIndex);
        int indexLengthExpected = endMutableIndex - startMutableIndex;
        if (indexStart < 0)
        {
            indexStart = ~indexStart;
        }
        if (indexEnd < 0)
        {
            indexEnd = ~indexEnd;
        }
        double totalSize = 0.0;
        // Sums the laid-out rows whose mutable index runs from start up to but not including end;
        // rows outside the current layout add nothing.
        for (int i = indexStart; i <= indexEnd; i++)
        {
            if (i >= 0 && i < _mutableItems.Count)
            {
                var item = _mutableItems[i];
                if (item.MutableIndex >= startMutableIndex && item.MutableIndex < endMutableIndex)
                {
                    totalSize += item.Size;
                    indexLengthExpected--;
                }
            }
        }

        return totalSize;
    }

    public double GetSizeByRealIndex(int realIndex)
    {
        int modelIndex = RealToModel(realIndex);
        return GetSizeByModelIndex(modelIndex);
    }

    public double GetPositionByIndex(int mutableIndex)
    {
        UpdateMutableSizes();
        int index = _mutableIndexes.BinarySearch(mutableIndex);
        if (index >= 0)
        {
            return _mutableItems[index].Position;
        }
        index = ~index;
        index--;
        if (index < 0)
        {
            return _calculateRowHeight(mutableIndex);
        }
        else
        {
            // Past the layout, the position continues from the last laid-out row's bottom and adds
            // the height of each row in between, measured through the line-count cache.
            double position = _mutableItems[index].EndPosition;
            for (int i = _mutableItems[index].MutableIndex + 1; i < mutableIndex; i++)
            {
                position += GetSizeByIndex(i);
            }
            return position;
        }
    }

    public int GetVisibleScrollCount(int firstVisibleIndex, double viewportHeight)
    {
        double heightTotal = 0;
        int index = firstVisibleIndex;
        int rowCount = 0;
        // The partly shown last row is counted: heights of 18 against a viewport of 40 add up to
        // 18, 36 and 54, giving 3.
        while (heightTotal < viewportHeight && index <= TotalRowCount)
        {
            heightTotal += GetSizeByIndex(index);
            index++;
            rowCount++;
        }
        return rowCount;
    }

    public bool IsWholeInView(int index, double viewportHeight)
    {
        UpdateMutableSizes();
        int indexStart = _mutableIndexes.BinarySearch(index);
        if (indexStart >= 0)
        {
            var item = _mutableItems[indexStart];
            // Only rows in the current layout can qualify, and both edges are compared strictly.
            return (item.Position > 0 && item.EndPosition < viewportHeight);
        }
        return false;
    }

    public int ScrollInView(int firstVisibleIndex, int mutableIndex, double viewportHeight)
    {
        if (IsWholeInView(mutableIndex, viewportHeight))
        {
            return firstVisibleIndex;
        }
        // A target at or above the first visible row simply becomes the first visible row.
        if (mutableIndex <= firstVisibleIndex)
        {
            return mutableIndex;
        }
        double heightTotal = 0.0;
        int index = mutableIndex;
        // Walks up from the target adding heights until the next row would overflow, then starts
        // just below that row so the target sits at the bottom. With heights of 18, a viewport of
        // 50 and target 10, the total reaches 36 after row 9, row 8 would overflow, and 9 is
        // returned.
        while (heightTotal < viewportHeight && index >= 0)
        {
            double thisSize = GetSizeByIndex(index);
            if ((heightTotal + thisSize) > viewportHeight)
            {
                return index + 1;
            }
            index--;
            heightTotal += thisSize;
        }
        if (heightTotal >= viewportHeight)
        {
            if (index < mutableIndex)
            {
                return index + 1;
            }
        }

        return firstVisibleIndex;
    }

    public int RealToModel(int realIndex)
    {
        // Both conversions return the index unchanged, except that a negative index becomes -1
        // when a frozen row is set.
        if (_frozenModelIndex == null)
        {
            return realIndex;
        }
        if (realIndex < 0)
        {
            return -1;
        }
        return realIndex;
    }

    public int ModelToReal(int modelIndex)
    {
        if (_frozenModelIndex == null)
        {
            return modelIndex;
        }
        if (modelIndex < 0)
        {
            return -1;
        }
        return modelIndex;
    }

    public double GetFrozenPosition(int frozenIndex)
    {
        UpdateFrozenSizes();
        // Throws for an index outside the frozen block.
        return _frozenItems[frozenIndex].Position;
    }

    public bool IsVisible(int testedRealIndex, int firstVisibleMutableIndex, double viewportHeight)
    {
        if (testedRealIndex < 0)
        {
            return false;
        }
        if (testedRealIndex < FrozenCount)
        {
            return true;
        }
        // Gives the row's offset from the first visible row: with 2 frozen rows and first visible
        // 10, real row 15 has offset 3 and is visible when more than 3 rows fit.
        int testedMutalIndex = testedRealIndex - FrozenCount - firstVisibleMutableIndex;
        return testedMutalIndex >= 0 && testedMutalIndex < GetVisibleScrollCount(firstVisibleMutableIndex, viewportHeight);
    }

    private void UpdateMutableSizes()
    {
        if (!_updateMutalSizes)
        {
            return;
        }
        int index = _firstVisibleIndex;
        double position = 0;
        _updateMutalSizes = false;
        _mutableItems.Clear();
        _mutableIndexes.Clear();
        _mutablePositions.Clear();
        // Adds rows until their bottom reaches the viewport height, so a height of zero or less
        // leaves the layout empty. Scrollable index i maps to real index i plus FrozenCount.
        while (position < _viewportHeight)
        {
            int realIndex = index + FrozenCount;
            int modelIndex = RealToModel(realIndex);
            int lineCount = _lineCountCollection[modelIndex];
            SizeItemRow newItem = new()
            {
                MutableIndex = index,
                ModelIndex = modelIndex,
                Size = _calculateRowHeight(lineCount),
                Position = position
            };
            _mutableItems.Add(newItem);
            _mutableIndexes.Add(index);
            position = newItem.Position + newItem.Size;
            index++;
        }
        _mutablePositions.AddRange(_mutableItems.Select(x => x.Position));

        // Keeps line counts within one and a half layouts of the window's middle: first visible
        // 100 with 20 laid-out rows keeps keys 80 to 140.
        _lineCountCollection.Purge(_firstVisibleIndex + (_mutableItems.Count / 2), _mutableItems.Count);
    }

    private void UpdateFrozenSizes()
    {
        if (!_updateFrozenSizes)
        {
            return;
        }
        int frozenCount = 0;
        double position = 0;
        _updateFrozenSizes = false;
        if (_frozenModelIndex != null)
        {
            // The whole frozen block is laid out even while freezing is disabled; FrozenSize then
            // reports 0.
            frozenCount = (int)_frozenModelIndex + 1;
        }
        _frozenItems.Clear();
        for (int i = 0; i < frozenCount; i++)
        {
            int realIndex = i;
            double size = GetSizeByModelIndex(realIndex);
            SizeItemRow newItem = new()
            {
                FrozenIndex = i,
                ModelIndex = realIndex,
                Size = size,
                Position = position
            };
            _frozenItems.Add(newItem);
            position += size;
        }
        _frozenSize = _frozenItems.Sum(x => x.Size);
    }

    private double GetSizeByModelIndex(int modelIndex)
    {
        int lineCount = _lineCountCollection[modelIndex];
        return _calculateRowHeight(lineCount);
    }

    private double GetSizeByIndex(int mutableIndex)
    {
        return GetSizeByRealIndex(mutableIndex + FrozenCount);
    }
}
