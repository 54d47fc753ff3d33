/*
 * Treats a fixed, ordered set of columns as a row's key. It compares rows column by column, and it
 * hashes rows and tests them for emptiness using only those columns, with optional
 * case-insensitive handling of strings. RowCompRef pairs a row with an accessor so the row can act
 * as a key in hash-based lookups; it takes its hash once from RowHashCode and its equality from
 * Compare.
 */
using WelmeLio.Core.DynamicTable;
using WelmeLio.Core.DynamicTable.Extensions;
using WelmeLio.Core.Text.Extensions;
using System;
using System.Collections.Generic;

namespace WelmeLio.Core.DynamicTable.ReportSource.RowManipulation
{
    /// <summary>
    /// Provides index-based accessing of rows; uses a list of columns to determine correspondance between Rows and indices
    /// </summary>
    public class RowAccessor : IComparer<Row>
    {
        /// <summary>
        /// Filled once by the constructor from the supplied sequence, so later changes to that
        /// sequence are not seen here; list order sets comparison priority.
        /// </summary>
        private readonly List<Column> _lstColumns = new List<Column>();
        /// <summary>
        /// When false, strings compare and hash with OrdinalIgnoreCase, so "Abc" and "ABC" count as
        /// equal.
        /// </summary>
        private readonly bool _matchCase;

        public RowAccessor(IEnumerable<Column> enumColumns,bool matchCase)
        {
            _matchCase = matchCase;
            foreach (Column colCur in enumColumns)
                _lstColumns.Add(colCur);
        }

        /// <summary>
        /// Creates a shallow copy
        /// </summary>
        /// <param name="rcCopy"></param>
        private RowAccessor(RowAccessor rcCopy)
            : this(rcCopy._lstColumns, rcCopy._matchCase)
        { }

        public int Count { get { return _lstColumns.Count; } }

        public Column this[int intIndex]
        {
            get { return _lstColumns[intIndex]; }
        }

        /// <summary>
        /// Returns false at the first column whose value IsEmpty rejects; with no columns the row
        /// is reported empty.
        /// </summary>
        public bool IsRowEmpty(Row rowCheck)
        {
            foreach (Column colCur in _lstColumns)
            {
                if (!IsEmpty(rowCheck[colCur]))
                    return false;
            }
            return true;
        }

        public bool RowsAreEqual(Row rowLeft,Row rowRight)
        {
            return Compare(rowLeft, rowRight) == 0;
        }

        public int RowHashCode(Row rowCheck)
        {
            // Hashes are combined with XOR, so the result ignores column order; empty values are
            // skipped and add nothing.
            int intValue = 0;
            object objValue;
            foreach (Column colCur in _lstColumns)
            {
                objValue = rowCheck[colCur];
                if (!IsEmpty(objValue))
                {
                    // Strings use the same ordinal comparer choice as Compare, so values that are
                    // equal ignoring case also hash alike.
                    if (objValue is string)
                        intValue ^= _matchCase ? StringComparer.Ordinal.GetHashCode((string)objValue) : StringComparer.OrdinalIgnoreCase.GetHashCode((string)objValue);
                    else
                        intValue ^= objValue.GetHashCode();
                }
            }
            return intValue;
        }

        private int IndexOf(Column colCompare)
        {
            // Columns match by ID, not by reference.
            return _lstColumns.FindIndex(ent => ent.ID == colCompare.ID);
        }

        public bool Contains(Column colCompare)
        {
            return !(IndexOf(colCompare) == -1);
        }

        /// <summary>
        /// Creates a shallow copy of this RowAccessor.
        /// </summary>
        /// <returns></returns>
        public RowAccessor Copy()
        {
            return new RowAccessor(this);
        }

        public int Compare(Row x,Row y)
        {
            int intDiff=0;
            // Stops at the first column that differs; a null typed value sorts before any non-null
            // one, e.g. null against 5 gives -1.
            for (int intCounter=0;intDiff==0 && intCounter<_lstColumns.Count; intCounter++)
            {
                Column colCur=_lstColumns[intCounter];
                IComparable xValue = (IComparable)colCur.GetTypedValue(x[colCur]);
                IComparable yValue = (IComparable)colCur.GetTypedValue(y[colCur]);
                if (xValue == null)
                {
                    if (yValue == null)
                        intDiff = 0;
                    else
                        intDiff = -1;
                }
                else if (yValue == null)
                    intDiff = 1;
                else if (xValue is string)
                    intDiff = string.Compare((string)xValue, (string)yValue,_matchCase?StringComparison.Ordinal:StringComparison.OrdinalIgnoreCase);
                else
                    intDiff = xValue.CompareTo(yValue);
            }
            return intDiff;
        }

        /// <summary>
        /// Null, strings that Search.IsNullEmptyOrSpace accepts, and false booleans count as empty;
        /// any other value, including a numeric zero, does not.
        /// </summary>
        private bool IsEmpty(object objTest)
        {
            if (objTest == null)
                return true;
            if (objTest is string)
                return Search.IsNullEmptyOrSpace((string)objTest);
            if (objTest is bool)
                return !((bool)objTest);
            return false;
        }
    }

    public class RowCompRef
    {
        private readonly RowAccessor _rowAccessor;
        private readonly Row _rowRef;
        private readonly int _intHashCode;

        public RowCompRef(RowAccessor rowAccessor, Row rowRef)
        {
            _rowAccessor = rowAccessor;
            _rowRef = rowRef;
            // Computed once here, so later edits to the row's values in the accessor's columns are
            // not reflected in GetHashCode.
            _intHashCode = _rowAccessor.RowHashCode(_rowRef);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            RowCompRef crOther = obj as RowCompRef;
            // Equality uses this instance's accessor; the other instance's accessor is not
            // consulted.
            return crOther != null && _rowAccessor.Compare(_rowRef, crOther._rowRef) == 0;
        }

        public override int GetHashCode()
        {
            return _intHashCode;
        }
    }
}
