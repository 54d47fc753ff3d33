/*
 * Keeps the comparison lines in display order in a list filled by Add and trimmed by RemoveAt; the
 * indexer throws on an index out of range, which IsIndexInRange checks.
 */
using System.Collections;
using System.Collections.Generic;

namespace DataCompare.Engine.Document.Compare
{
    /// <summary>
    /// The lines of a comparison, in display order.
    /// </summary>
    public class RowCompareCollection : IEnumerable<RowCompare>
    {
        private readonly List<RowCompare> _rows = new List<RowCompare>();

        public int Count => _rows.Count;

        public RowCompare this[int index] => _rows[index];

        public bool IsIndexInRange(int index)
        {
            return index >= 0 && index < _rows.Count;
        }

        public void Add(RowCompare rowCompare)
        {
            _rows.Add(rowCompare);
        }

        public void RemoveAt(int index)
        {
            // Later lines move down one index, so stored indexes past this one shift.
            _rows.RemoveAt(index);
        }

        public IEnumerator<RowCompare> GetEnumerator() => _rows.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => _rows.GetEnumerator();
    }
}
