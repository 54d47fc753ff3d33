/*
 * Caches per-row line counts, measured on demand through a delegate and capped at MaxLineCount,
 * and keeps a lazily recomputed total of them. The indexer measures and stores a row the first
 * time it is read. Purge drops rows far from a given centre. Changing the cap clears everything,
 * since the cached counts were cut to the old cap.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Support;

public class RowLineCountCollection
{
    private readonly Dictionary<int, int> _dictHeight = [];
    /// <summary>
    /// Running total of the cached counts. Null means stale, and the next TotalLines read sums the
    /// cache again. Clear writes 0, and Purge writes the sum of the rows it keeps.
    /// </summary>
    private int? _intTotalLines = 0;
    private int _maxLineCount = 7;
    private Func<int, int, int> _measureRowLines;

    public RowLineCountCollection()
    {
    }

    public int TotalLines
    {
        get
        {
            return _intTotalLines ??= _dictHeight.Sum(kvp => kvp.Value);
        }
    }

    /// <summary>
    /// Lines beyond the first in each cached row: cached counts 1, 4 and 2 give 7 - 3 = 4.
    /// </summary>
    public int TotalExtraLines => TotalLines - _dictHeight.Count;

    public int MaxLineCount
    {
        get => _maxLineCount;
        set
        {
            value = Math.Max(value, 1);
            value = Math.Min(value, 50);
            if (_maxLineCount != value)
            {
                _maxLineCount = value;
                Clear();
            }
        }
    }

    public Func<int, int, int> MeasureRowLines
    {
        get => _measureRowLines;
        set => _measureRowLines = value;
    }

    public int this[int intIndex]
    {
        get
        {
            if (_measureRowLines == null)
            {
                // Without a measuring delegate every row counts as one line and nothing is cached.
                return 1;
            }
            if (!_dictHeight.TryGetValue(intIndex, out var height))
            {
                height = _measureRowLines(intIndex, _maxLineCount);
                height = Math.Min(_maxLineCount, height);
                _dictHeight[intIndex] = height;
                _intTotalLines = null;
            }
            return height;
        }
    }

    internal int Purge(int midRow, int windowHeight)
    {
        int purgedCount = 0;
        // Keeps keys within one and a half windows of midRow, inclusive: midRow 100 with
        // windowHeight 20 keeps keys 70 to 130.
        int indexLower = midRow - (windowHeight + (windowHeight / 2));
        int indexUpper = midRow + (windowHeight + (windowHeight / 2));
        Queue<int> queue = new();
        _intTotalLines = 0;
        foreach (var kvp in _dictHeight)
        {
            if (kvp.Key >= indexLower && kvp.Key <= indexUpper)
            {
                _intTotalLines = _intTotalLines + kvp.Value;
                continue;
            }
            // Keys outside the range are gathered and removed after the loop, so the dictionary is
            // not changed while it is enumerated.
            queue.Enqueue(kvp.Key);
            purgedCount++;
        }
        while (queue.Count > 0)
        {
            _dictHeight.Remove(queue.Dequeue());
        }
        return purgedCount;
    }

    internal bool Clear()
    {
        bool result = false;
        if (_dictHeight.Count > 0)
        {
            _dictHeight.Clear();
            result = true;
        }
        _intTotalLines = 0;
        return result;
    }
}
