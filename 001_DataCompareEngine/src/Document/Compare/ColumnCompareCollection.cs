/*
 * Holds one side's column pairs in an ordered list that callers edit by position. The index
 * methods follow List behaviour, so an index out of range throws, and IsIndexInRange lets callers
 * check first.
 */
using System.Collections;
using System.Collections.Generic;

namespace DataCompare.Engine.Document.Compare
{
    /// <summary>
    /// The columns of one side of a comparison, in display order.
    /// </summary>
    public class ColumnCompareCollection : IEnumerable<ColumnCompare>
    {
        private readonly List<ColumnCompare> _columns;

        public ColumnCompareCollection(IEnumerable<ColumnCompare> columns)
        {
            // The given columns are copied, so later edits here do not touch the caller's
            // sequence.
            _columns = new List<ColumnCompare>(columns);
        }

        public int Count => _columns.Count;

        public ColumnCompare this[int index] => _columns[index];

        public bool IsIndexInRange(int index)
        {
            return index >= 0 && index < _columns.Count;
        }

        public void UpdateAt(int index, ColumnCompare columnCompare)
        {
            _columns[index] = columnCompare;
        }

        public void Insert(int index, ColumnCompare columnCompare)
        {
            // An index equal to Count appends.
            _columns.Insert(index, columnCompare);
        }

        public void RemoveAt(int index)
        {
            _columns.RemoveAt(index);
        }

        public IEnumerator<ColumnCompare> GetEnumerator() => _columns.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => _columns.GetEnumerator();
    }
}
