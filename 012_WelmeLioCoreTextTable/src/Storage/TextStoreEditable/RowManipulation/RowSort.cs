/*
 * Holds a sort specification as an ordered array of sort properties, where the first entry is the
 * primary key. The array is never written after construction, so every change produces a new
 * RowSort. It can be copied from a RowSortEditable or derived with operators: + adds or flips a
 * column at the top, - removes it, and % replaces the whole sort with that one column. Growth
 * through + is capped by the static SizeLimit. A null array stands for the empty sort, and every
 * member treats it as a count of zero. CreateExecuter turns the specification into a row comparer.
 */
using System;
using System.Globalization;
using WelmeLio.Core.Extensions;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Constant;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Extensions;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;

namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.RowManipulation {
    public class RowSort : IRowSort {
        #region Consturctor(s)
        /// <summary>
        /// Each entry is copied into a new RowSortProperty, so later edits to the editable sort do
        /// not reach this one. The size limit is not applied here.
        /// </summary>
        public RowSort(RowSortEditable rcCopy) {
            int intIndex = 0;
            _lstProperties = new RowSortProperty[rcCopy.Count];
            for (; intIndex < rcCopy.Count; intIndex++) {
                RowSortProperty rcItem = rcCopy[intIndex];
                _lstProperties[intIndex] = new RowSortProperty(rcItem.Column, rcItem.SortType, rcItem.Direction);
            }
        }
        /// <summary>
        /// Leaves the array null, which the members read as an empty sort.
        /// </summary>
        private RowSort() { } // Empty
        /// <summary>
        /// The array is shared rather than copied, because no member writes to it after
        /// construction.
        /// </summary>
        private RowSort(RowSort rsCopy) {
            _lstProperties = rsCopy._lstProperties;
        }
        /// <summary>
        /// Backs the % operator and keeps no other columns. An absent column gives [col ascending],
        /// an ascending one gives [col descending], and a descending one gives an empty sort.
        /// Repeated use therefore cycles ascending, descending, off.
        /// </summary>
        private RowSort(RowSort rsCopy, Column colAct) {
            int intIndex = rsCopy.IndexOf(colAct);
            int intSize = 1;
            if (intIndex != -1 && rsCopy._lstProperties[intIndex].Direction == SortDirection.Descending)
                intSize = 0; // In this case, we want an empty list.
            if (intSize > 0) {
                _lstProperties = new RowSortProperty[intSize];
                if (intIndex != -1)
                    _lstProperties[0] = new RowSortProperty(colAct,
                                                            (rsCopy._lstProperties[intIndex].Direction ==
                                                             SortDirection.Ascending)
                                                                ? SortDirection.Descending
                                                                : SortDirection.Ascending);
                // Reached when the column was not in the source sort.
                if (_lstProperties[0] == null)
                    _lstProperties[0] = new RowSortProperty(colAct, SortDirection.Ascending);
            }

        }

        /// <summary>
        /// Backs + (bAdd true) and - (bAdd false). Removing a column that is not present keeps
        /// every entry. For +, an absent column goes on top ascending, an ascending one moves to
        /// the top as descending, and a descending one is dropped. Example with limit 3: [A, B, C]
        /// + D gives size min(4, 3) = 3, so D goes first, then A and B, and C falls off.
        /// </summary>
        private RowSort(RowSort rsCopy, Column colAct, bool bAdd) {
            if (IsNullOrEmpty(rsCopy)) {
                if (bAdd)
                    _lstProperties = new[] { new RowSortProperty(colAct, SortDirection.Ascending) };
            } else {
                int intIndex = 0, intCopy;
                int intNewSize, intInx;
                int intSortInx = rsCopy.IndexOf(colAct);
                if (bAdd) {
                    intNewSize = rsCopy._lstProperties.Length;
                    if (intSortInx != -1) {
                        if (rsCopy._lstProperties[intSortInx].Direction == SortDirection.Descending)
                            intNewSize--;
                    } else
                        intNewSize++;
                    // Trim the size down as needed.
                    intNewSize = Math.Min(intNewSize, s_intSizeLimit);
                    _lstProperties = new RowSortProperty[intNewSize];
                    // When the new array is smaller than the source, no top entry is written and
                    // the leading remaining entries fill it.
                    if (intNewSize < rsCopy._lstProperties.Length)
                        intInx = 0; // The list shrinks: only the remaining items are copied.
                    else {
                        intInx = 1; // The new item will be at the top.
                        if (intSortInx != -1)
                            _lstProperties[0] = new RowSortProperty(colAct,
                                                                    (rsCopy._lstProperties[intSortInx].Direction ==
                                                                     SortDirection.Ascending)
                                                                        ? SortDirection.Descending
                                                                        : SortDirection.Ascending);
                        else
                            _lstProperties[0] = new RowSortProperty(colAct, SortDirection.Ascending);
                    }
                } else {
                    intNewSize = rsCopy._lstProperties.Length - ((intSortInx != -1) ? 1 : 0);
                    _lstProperties = new RowSortProperty[intNewSize];
                    intInx = 0;
                }
                // Copies in order, skipping the column's old position so it never appears twice.
                // The copy stops once the new array is full.
                while (intIndex < rsCopy._lstProperties.Length && intInx < _lstProperties.Length) {
                    if (intIndex != intSortInx) {
                        _lstProperties[intInx] = rsCopy._lstProperties[intIndex];
                        intInx++;
                    }
                    intIndex++;
                }
            }
        }
        #endregion

        #region Properties and Indexer
        public int Count { get {
            if (_lstProperties == null) return 0;
            return _lstProperties.Length;
        } }
        public RowSortProperty this[int intIndex] { get {
            if (_lstProperties == null) return null;
            return _lstProperties[intIndex];
        } }
        public RowSortProperty this[Column colIndex] {
            get {
                if (_lstProperties == null) return null;
                int intIndex = IndexOf(colIndex);
                if (intIndex != -1)
                    return _lstProperties[intIndex];
                else
                    return null;
            }
        }
        #endregion

        #region Static Properties and Methods
        /// <summary>
        /// Shared by all instances and read only when + builds a new sort.
        /// </summary>
        private static int s_intSizeLimit = 3;
        public static RowSort Empty = new RowSort();
        public static bool IsNullOrEmpty(RowSort rsCheck) {
            if (rsCheck == null)
                return true;
            return rsCheck.IsEmpty();
        }
        /// <summary>
        /// Values are clamped to the range 1 to 10. Existing sorts keep their length.
        /// </summary>
        public static int SizeLimit {
            get { return s_intSizeLimit; }
            set {
                value = Math.Max(value, 1);
                value = Math.Min(value, 10);
                if (!Equals(value, s_intSizeLimit))
                    s_intSizeLimit = value;
            }
        }
        #endregion

        #region Collection Support Methods
        public bool IsEmpty() {
            if (_lstProperties == null) return true;
            return _lstProperties.Length == 0;
        }
        public bool Contains(Column colCompare) {
            if (_lstProperties == null) return false;
            return IndexOf(colCompare) != -1;
        }
        public RowSort Clone() { return new RowSort(this); }
        #endregion

        #region RowSortExecuter convenience wrapper
        public RowSortExecuter CreateExecuter(bool matchCase, bool ignoreSymbols, CultureInfo cultureInfo) {
            return new RowSortExecuter(this, matchCase, ignoreSymbols, cultureInfo);
        }
        #endregion

        #region Comparison Methods
        /// <summary>
        /// Any IRowSort can match, including a RowSortEditable. Two empty sorts are equal even if
        /// one has a null array. Otherwise entries are compared position by position with Equals.
        /// </summary>
        public override bool Equals(object obj) {
            IRowSort rsItem = obj as IRowSort;
            if (rsItem == null) return false;
            if (ReferenceEquals(this, rsItem)) return true;
            if (Count == 0) {
                if (rsItem.Count == 0) return true;
                return false;
            }
            if (rsItem.Count == 0) {
                if (Count == 0) return true;
                return false;
            }
            if (Count != rsItem.Count) return false;
            for (int intIndex = 0; intIndex < _lstProperties.Length; intIndex++)
                if (!Equals(this[intIndex], rsItem[intIndex])) return false;
            return true;
        }
        /// <summary>
        /// An empty sort hashes to 17. Otherwise each entry is folded in, in order, through
        /// HashObject.
        /// </summary>
        public override int GetHashCode() {
            int intHashCode = 17;
            if (_lstProperties == null) return intHashCode;
            for (int intIndex = 0; intIndex < _lstProperties.Length; intIndex++)
                intHashCode = intHashCode.HashObject(_lstProperties[intIndex]);
            return intHashCode;
        }
        #endregion

        #region Operator Overloads
        /// <summary>
        /// The static object.Equals makes two nulls equal and one null unequal, and otherwise calls
        /// the override above.
        /// </summary>
        public static bool operator ==(RowSort x, RowSort y) { return Equals(x, y); }
        public static bool operator !=(RowSort x, RowSort y) { return !Equals(x, y); }
        public static RowSort operator +(RowSort rsBase, Column colAct) { return new RowSort(rsBase, colAct, true); }
        public static RowSort operator -(RowSort rsBase, Column colAct) { return new RowSort(rsBase, colAct, false); }
        public static RowSort operator %(RowSort rsBase, Column colAct) { return new RowSort(rsBase, colAct); }
        #endregion

        #region Private Methods
        /// <summary>
        /// Matches by column ID.
        /// </summary>
        private int IndexOf(Column colCompare) {
            if (_lstProperties == null) return -1; return Array.FindIndex(_lstProperties,
                                delegate(RowSortProperty ent) {
                                    return ent.Column.ID == colCompare.ID;
                                }
        );
        }
        #endregion

        #region Private Data Members
        private readonly RowSortProperty[] _lstProperties;
        #endregion

    }
}
