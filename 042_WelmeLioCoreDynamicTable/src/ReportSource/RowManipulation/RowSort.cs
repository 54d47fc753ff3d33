using WelmeLio.Core.DynamicTable;
using WelmeLio.Core.DynamicTable.Extensions;
using WelmeLio.Core.Text.Extensions;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace WelmeLio.Core.DynamicTable.ReportSource.RowManipulation
{
    /// <summary>
    /// Immutable object used to sort rows from a data source.  It does not contain an Index parameter 
    /// since no indexers are created internally; the entire enumerable is traversed in full on each computation,
    /// so that index values are up-to-date on each comparison
    /// </summary>
    public class RowSort : IComparer<Row>
    {
        /// <summary>
        /// Empty filter.  Never used for filtering, and can be used for signalling purposes.
        /// </summary>
        public static RowSort Empty = new RowSort();

        private readonly Property[] _lstProperties;
        private readonly CultureInfo _cultureInfo = CultureInfo.CurrentCulture;

        /// <summary>
        /// Creates an ascending sort on a single column.
        /// </summary>
        /// <param name="colAct"></param>
        public RowSort(Column colAct)
        {
            _lstProperties = new Property[] { new Property(colAct, Direction.Ascending) };
        }

        /// <summary>
        /// Creates a filter from a filter possessed by editable grid.  This filter is decoupled from future changes in the Editable version.
        /// </summary>
        /// <param name="rcCopy"></param>
        public RowSort(RowSortEditable rcCopy)
        {
            _lstProperties = new Property[rcCopy.Count];
            for (int intCounter = 0; intCounter < rcCopy.Count; intCounter++)
            {
                RowSortEditable.Property rptCopy = rcCopy[intCounter];
                _lstProperties[intCounter] = new Property(rptCopy.Column, rptCopy.Direction);
            }
        }

        /// <summary>
        /// Helper function to allow detection of null object, avoiding an exception
        /// </summary>
        /// <param name="rsCheck"></param>
        /// <returns></returns>
        public static bool IsNullOrEmpty(RowSort rsCheck)
        {
            if (rsCheck == null)
                return true;
            return rsCheck.IsEmpty();
        }

        /// <summary>
        /// Creates an empty RowSort
        /// </summary>
        private RowSort() { }

        /// <summary>
        /// Shallow copies an existing RowSort
        /// </summary>
        /// <param name="rcCopy"></param>
        private RowSort(RowSort rcCopy)
        {
            _lstProperties = rcCopy._lstProperties;
        }

        /// <summary>
        /// Creates a sort on the single column, cycling its direction from the source RowSort: none, ascending, descending, none
        /// </summary>
        /// <param name="rsCopy"></param>
        /// <param name="colAct"></param>
        private RowSort(RowSort rsCopy, Column colAct)
        {
            // The source sort is consulted only for this column's previous direction; all its
            // other columns are dropped.
            int intindex = rsCopy.IndexOf(colAct);
            int intSize = 1;
            // A column that was descending is cycled off, leaving an empty sort with no property
            // array.
            if (intindex != -1 && rsCopy._lstProperties[intindex].Direction == Direction.Descending)
                intSize--;
            if (intSize > 0)
            {
                _lstProperties = new Property[intSize];
                if (intindex != -1)
                {
                    _lstProperties[0] = new Property(colAct, rsCopy._lstProperties[intindex].Direction == Direction.Ascending ? Direction.Descending : Direction.Ascending);
                }
                // Reached when the column was not in the source sort, so it starts ascending.
                if (_lstProperties[0] == null)
                {
                    _lstProperties[0] = new Property(colAct, Direction.Ascending);
                }
            }
        }

        /// <summary>
        /// Adds (splices in), modifies, or removes (splices out) a column from the source RowSort
        /// </summary>
        /// <param name="rsCopy"></param>
        /// <param name="colAct"></param>
        /// <param name="bAdd"></param>
        private RowSort(RowSort rsCopy, Column colAct, bool bAdd)
        {
            // A null or empty source can only gain a column; removing from it yields an empty sort
            // with no property array.
            if (IsNullOrEmpty(rsCopy))
            {
                if (bAdd)
                {
                    _lstProperties = new Property[] { new Property(colAct, Direction.Ascending) };
                }
            }
            else
            {
                int intCounter = 0;
                int intindex = rsCopy.IndexOf(colAct);
                int intSize;
                if (bAdd)
                {
                    // Size rule for adding: a new column grows the sort by one, a descending one
                    // is spliced out, and an ascending one flips in place, capped at SizeLimit.
                    intSize = rsCopy._lstProperties.Length;
                    if (intindex != -1)
                    {
                        if (rsCopy._lstProperties[intindex].Direction == Direction.Descending)
                            intSize--;
                    }
                    else
                    {
                        intSize++;
                    }
                    // Example: with a limit of 3 and three columns already sorted, adding a fourth
                    // gives size 3, so the last source column is dropped.
                    intSize = Math.Min(intSize, s_intSizeLimit);

                    _lstProperties = new Property[intSize];
                    // When the size shrank, the clicked column was descending and is not re-added,
                    // so the copy loop fills from slot zero.
                    if (intSize >= rsCopy._lstProperties.Length)
                    {
                        // The clicked column always goes first, ascending if new and with its
                        // direction flipped if present.
                        _lstProperties[0] = new Property(colAct, intindex == -1 ? Direction.Ascending : rsCopy._lstProperties[intindex].Direction == Direction.Ascending ? Direction.Descending : Direction.Ascending);
                        intCounter = 1;
                    }
                    else
                        intCounter = 0;
                }
                else
                {
                    intSize = rsCopy._lstProperties.Length - (intindex == -1 ? 0 : 1);
                    _lstProperties = new Property[intSize];
                }
                // Copies the source columns in order, skipping the clicked column; decrementing
                // the target counter on a skip keeps the target slots contiguous, and the bound on
                // the target length drops any overflow past the limit.
                for (int intSource = 0; intSource < rsCopy._lstProperties.Length && intCounter < _lstProperties.Length; intSource++,intCounter++)
                {
                    if (intSource != intindex)
                        _lstProperties[intCounter] = rsCopy._lstProperties[intSource];
                    else
                        intCounter--;
                }
            }
        }

        /// <summary>
        /// Creates a shallow copy
        /// </summary>
        /// <returns></returns>
        public RowSort Clone()
        {
            return new RowSort(this);
        }

        /// <summary>
        /// Number of filter entities in total
        /// </summary>
        public int Count
        {
            get
            {
                if (_lstProperties == null)
                    return 0;
                return _lstProperties.Length;
            }
        }

        /// <summary>
        /// Returns a Filter proterty in the specified index
        /// </summary>
        /// <param name="intIndex"></param>
        /// <returns></returns>
        public Property this[int intIndex]
        {
            get
            {
                if (_lstProperties == null)
                    return null;
                return _lstProperties[intIndex];
            }
        }

        /// <summary>
        /// Returns a Filter property corresponding to the indicated column
        /// </summary>
        /// <param name="colIndex"></param>
        /// <returns></returns>
        public Property this[Column colIndex]
        {
            get
            {
                if (_lstProperties == null)
                    return null;
                int intIndex = IndexOf(colIndex);
                if (intIndex != -1)
                {
                    return _lstProperties[intIndex];
                }
                return null;
            }
        }

        /// <summary>
        /// Shared by every RowSort; changing it affects later additions but never shortens sorts
        /// already built.
        /// </summary>
        private static int s_intSizeLimit = 3;
        public static int SizeLimit
        {
            get { return s_intSizeLimit; }
            set
            {
                // Clamped to the range 1 to 10, so out-of-range values are adjusted instead of
                // rejected.
                value = Math.Max(value, 1);
                value = Math.Min(value,10);
                if (!value.Equals(s_intSizeLimit))
                {
                    s_intSizeLimit = value;
                }
            }
        }

        /// <summary>
        /// Determines if the filter is empty
        /// </summary>
        /// <returns></returns>
        public bool IsEmpty()
        {
            if (_lstProperties == null)
                return true;
            return _lstProperties.Length == 0;
        }

        /// <summary>
        /// Determines if the filter contains the indicated column
        /// </summary>
        /// <param name="colCompare"></param>
        /// <returns></returns>
        public bool Contains(Column colCompare)
        {
            if (_lstProperties == null)
                return false;
            return !(IndexOf(colCompare) == -1);
        }

        public override bool Equals(object obj)
        {
            RowSort rcCompare = obj as RowSort;
            if (rcCompare == null)
                return false;
            if (ReferenceEquals(this, rcCompare))
                return true;
            // A null property array and a zero-length one are treated as equal, because both mean
            // an empty sort.
            if (_lstProperties == null)
            {
                if (rcCompare._lstProperties == null)
                    return true;
                if (rcCompare._lstProperties.Length == 0)
                    return true;
                return false;
            }
            else
            {
                if (rcCompare._lstProperties == null)
                {
                    if (_lstProperties.Length == 0)
                        return true;
                    return false;
                }
            }
            if (_lstProperties.Length != rcCompare._lstProperties.Length)
                return false;
            for (int intCounter = 0; intCounter < _lstProperties.Length; intCounter++)
            {
                // Order matters: the same columns in a different order are unequal.
                if (!_lstProperties[intCounter].Equals(rcCompare._lstProperties[intCounter]))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Compares two rows using the sort specified
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public int Compare(Row x,Row y)
        {
            if (_lstProperties == null)
                return 0;
            int intDiff = 0;
            for (int intCounter = 0; intDiff == 0 && intCounter < _lstProperties.Length; intCounter++)
            {
                Property rpt = _lstProperties[intCounter];
                IComparable xValue = rpt.GetValue(x);
                IComparable yValue = rpt.GetValue(y);
                // Nulls sort before any value, before the direction is applied.
                if (xValue == null)
                {
                    if (yValue == null)
                        intDiff = 0;
                    else
                        intDiff = -1;
                }
                else
                {
                    if (yValue == null)
                        intDiff = 1;
                    else
                    {
                        // Strings compare case-insensitively under the culture captured at
                        // construction; the cast requires both values of a column to be strings.
                        if (xValue is string)
                            intDiff = string.Compare((string)xValue, (string)yValue, _cultureInfo,CompareOptions.IgnoreCase);
                        else
                            intDiff = xValue.CompareTo(yValue);
                    }
                }
                if (rpt.Direction == Direction.Descending)
                    intDiff *= -1;
            }
            // Rows that tie on every sort column fall back to ID so the ordering is total and
            // stable; with no columns this is not reached and the result is 0.
            if (intDiff == 0)
                intDiff = (int)(x.ID - y.ID);
            return intDiff;
        }

        public static bool operator ==(RowSort x, RowSort y)
        {
            return object.Equals(x, y);
        }

        public static bool operator !=(RowSort x, RowSort y)
        {
            return !object.Equals(x, y);
        }

        /// <summary>
        /// The operators never modify the left operand; each returns a new RowSort.
        /// </summary>
        public static RowSort operator +(RowSort rsBase, Column colAct)
        {
            return new RowSort(rsBase, colAct, true);
        }

        public static RowSort operator -(RowSort rsBase, Column colAct)
        {
            return new RowSort(rsBase, colAct, false);
        }

        public static RowSort operator %(RowSort rsBase, Column colAct)
        {
            return new RowSort(rsBase, colAct);
        }

        private int IndexOf(Column colCompare)
        {
            if (_lstProperties == null)
                return -1;
            // Columns are matched by ID rather than by reference.
            return Array.FindIndex(_lstProperties, ent => ent.Column.ID == colCompare.ID);
        }

        public enum Direction { Ascending, Descending }

        public class Property
        {
            private readonly Column _colCompare;
            private readonly Direction _dirDirection;

            internal Property(Column colCompare, Direction dirDirection)
            {
                _colCompare = colCompare;
                _dirDirection = dirDirection;
            }

            public Column Column { get { return _colCompare; } }
            public Direction Direction { get { return _dirDirection; } }

            public override bool Equals(object obj)
            {
                Property rpCompare = obj as Property;
                if (rpCompare == null) return false;
                // Only the column ID and direction take part; GetHashCode is not overridden to
                // match.
                return rpCompare._colCompare.ID == _colCompare.ID && rpCompare._dirDirection == _dirDirection;
            }

            internal IComparable GetValue(Row rowSource)
            {
                // The typed value must implement IComparable, or the cast throws.
                return (IComparable)_colCompare.GetTypedValue(rowSource[_colCompare]);
            }
        }
    }
}
