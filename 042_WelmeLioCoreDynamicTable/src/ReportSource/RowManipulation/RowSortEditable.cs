/*
 * Holds a mutable, ordered list of column and direction pairs and orders rows by them, with the
 * front entry taking priority. Every mutating call changes the list, bumps Version and goes
 * through OnFilterChanged. That method raises SortChanged at once, or, while HoldEvents is true,
 * only counts the change so that one event fires on release. A size limit clamped to 1..10 bounds
 * the list, and trimming removes entries from the end opposite to where a column was added. Toggle
 * and RemoveExisting share _intSameColCount to cycle a column at the top through ascending,
 * descending and removed.
 */
using WelmeLio.Core.DynamicTable;
using WelmeLio.Core.DynamicTable.Extensions;
using WelmeLio.Core.Text.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelmeLio.Core.DynamicTable.ReportSource.RowManipulation
{
    public class RowSortEditable : IComparer<Row>
    {
        private readonly List<Property> _lstProperties = new List<Property>();

        /// <summary>
        /// Counts consecutive RemoveExisting calls, with the existing-check on, that found the
        /// column already at index 0; once Toggle sees it reach 2, the column is dropped instead of
        /// reinserted.
        /// </summary>
        private int _intSameColCount = 0;
        /// <summary>
        /// Compared against a saved value to detect changes; SilentReset alters the list without
        /// bumping it.
        /// </summary>
        private int _intVersion = 0;
        /// <summary>
        /// Default used by the internal constructor; the RowSort-copy constructor takes
        /// RowSort.SizeLimit instead.
        /// </summary>
        private int _intSizeLimit=3;

        /// <summary>
        /// Creates an empty filter
        /// </summary>
        internal RowSortEditable()
        {
        }

        /// <summary>
        /// Copies another filter, detached from it
        /// </summary>
        /// <param name="rcCopy"></param>
        public RowSortEditable(RowSort rcCopy)
        {
            _intSizeLimit = RowSort.SizeLimit;
            for (int intCounter = 0; intCounter < rcCopy.Count; intCounter++)
            {
                RowSort.Property rpCopy = rcCopy[intCounter];
                _lstProperties.Add(new Property(rpCopy.Column, rpCopy.Direction));
            }
        }

        /// <summary>
        /// Number of filter entities in total
        /// </summary>
        public int Count
        {
            get { return _lstProperties.Count; }
        }

        public int SizeLimit
        {
            get { return _intSizeLimit; }
            set
            {
                // Clamped to 1..10, e.g. 0 becomes 1 and 15 becomes 10; lowering the limit drops
                // entries from the end of the list.
                value = Math.Max(value, 1);
                value = Math.Min(value, 10);
                if (!value.Equals(_intSizeLimit))
                {
                    _intSizeLimit = value;
                    Trim(_intSizeLimit, false);
                    _intVersion++;
                    OnFilterChanged();
                }
            }
        }
        /// <summary>
        /// Incremented on each change
        /// </summary>
        public int Version
        {
            get { return _intVersion; }
        }

        /// <summary>
        /// Returns a Filter proterty in the specified index
        /// </summary>
        /// <param name="intIndex"></param>
        /// <returns></returns>
        public Property this[int intIndex]
        {
            get { return _lstProperties[intIndex]; }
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
                int intIndex = IndexOf(colIndex);
                if (intIndex != -1)
                {
                    return _lstProperties[intIndex];
                }
                return null;
            }
        }

        public class Property
        {
            private readonly Column _colCompare;
            private RowSort.Direction _dirDirection;

            internal Property(Column colCompare, RowSort.Direction dirDirection)
            {
                _colCompare = colCompare;
                _dirDirection = dirDirection;
            }

            public Column Column { get { return _colCompare; } }
            public RowSort.Direction Direction
            {
                get { return _dirDirection; }
                internal set
                {
                    _dirDirection = value;
                }
            }
            internal IComparable GetValue(Row tSource)
            {
                return (IComparable)_colCompare.GetTypedValue(tSource[_colCompare]);
            }
        }

        private bool _bHoldEvents = false;
        /// <summary>
        /// Counts changes suppressed while HoldEvents is true; cleared whenever OnFilterChanged
        /// gets past the hold check.
        /// </summary>
        private int _nEventsOutstanding = 0;
        private event EventHandler _eventSortChanged;

        public bool HoldEvents
        {
            get { return _bHoldEvents; }
            set
            {
                _bHoldEvents = value;
                // Many held changes collapse into a single SortChanged on release; nothing fires
                // if no change was held.
                if (!_bHoldEvents && _nEventsOutstanding > 0)
                    OnFilterChanged();
            }
        }

        public event EventHandler SortChanged
        {
            add { _eventSortChanged += value; }
            remove { _eventSortChanged -= value; }
        }

        public void Set(Column colCompare,RowSort.Direction dirDirection)
        {
            int intIndex = IndexOf(colCompare);
            // Only changes a column already in the sort; an absent column or an unchanged
            // direction raises no event and leaves Version alone.
            if (intIndex != -1)
            {
                Property rpProp = _lstProperties[intIndex];
                if (rpProp.Direction != dirDirection)
                {
                    rpProp.Direction = dirDirection;
                    _intVersion++;
                    OnFilterChanged();
                }
            }
        }

        public void AddTop(Column colCompare,RowSort.Direction dirDirection)
        {
            // Passing true lets this call count toward the top-column toggle cycle if the column
            // was already first.
            RemoveExisting(colCompare,true);
            _lstProperties.Insert(0, new Property(colCompare, dirDirection));
            Trim(_intSizeLimit, false);
            _intVersion++;
            OnFilterChanged();
        }

        public void Toggle(Column colCompare, bool top)
        {
            // A limit below 1 means use SizeLimit and enable the ascending, descending, removed
            // cycle for a column at the top.
            Toggle(colCompare, top, -1);
        }

        public void Toggle(Column colCompare, bool top,int intSizeLimit)
        {
            RowSort.Direction dirToggle;
            bool bDoSizeCheck = false;
            // An explicit limit can only lower SizeLimit and turns off the cycle, since
            // RemoveExisting then resets the counter and the column always flips and stays.
            if (intSizeLimit < 1)
            {
                intSizeLimit = _intSizeLimit;
                bDoSizeCheck = true;
            }
            else
                intSizeLimit = Math.Min(intSizeLimit, _intSizeLimit);
            // RemoveExisting reports Descending for an absent column, so a new column starts
            // Ascending while an existing one flips direction. For example, with top true,
            // toggling a new column A three times gives A ascending, then A descending, then A
            // removed.
            dirToggle = RemoveExisting(colCompare, bDoSizeCheck) == RowSort.Direction.Descending ? RowSort.Direction.Ascending : RowSort.Direction.Descending;
            // A count of 2 means RemoveExisting already took the column out, so skipping the
            // insert removes it; the counter then restarts for the next cycle.
            if (_intSameColCount < 2)
            {
                if (top)
                    _lstProperties.Insert(0, new Property(colCompare, dirToggle));
                else
                    _lstProperties.Add(new Property(colCompare, dirToggle));
                // Trims the end opposite the new entry: with limit 3, [A,B,C] plus D on top gives
                // [D,A,B], while D at the bottom gives [B,C,D].
                Trim(intSizeLimit, !top);
            }
            else
                _intSameColCount = 0;
            _intVersion++;
            OnFilterChanged();
        }

        public void Insert(int intIndex,Column colCompare,RowSort.Direction dirDirection)
        {
            // The index applies after the column's old entry is removed and must lie within
            // 0..Count, or List.Insert throws; inserting at 0 counts toward the toggle cycle.
            RemoveExisting(colCompare, intIndex == 0);
            _lstProperties.Insert(intIndex, new Property(colCompare, dirDirection));
            // Always trims from the end, so an entry inserted past the limit is dropped at once.
            Trim(_intSizeLimit, false);
            _intVersion++;
            OnFilterChanged();
        }

        public void Remove(Column colCompare)
        {
            int intIndex = IndexOf(colCompare);
            if (intIndex != -1)
            {
                _lstProperties.RemoveAt(intIndex);
                _intVersion++;
                OnFilterChanged();
            }
        }

        public bool Contains(Column colCompare)
        {
            return !(IndexOf(colCompare) == -1);
        }

        public void Clear()
        {
            // Clearing an already empty sort changes nothing: Version stays the same and no event
            // is raised.
            if (_lstProperties.Count > 0)
            {
                _lstProperties.Clear();
                _intSameColCount = 0;
                _intVersion++;
                OnFilterChanged();
            }
        }

        /// <summary>
        /// Empties the sort without changing the version or raising an event
        /// </summary>
        public void SilentReset()
        {
            _lstProperties.Clear();
            _intSameColCount = 0;
        }

        /// <summary>
        /// Replaces the sort with a single column in the indicated direction
        /// </summary>
        /// <param name="colCompare"></param>
        /// <param name="dirDirection"></param>
        public void SetFromColumn(Column colCompare,RowSort.Direction dirDirection)
        {
            // Does not consult the size limit; a single entry always fits because the limit is at
            // least 1.
            _lstProperties.Clear();
            _intSameColCount = 0;
            _lstProperties.Add(new Property(colCompare, dirDirection));
            _intVersion++;
            OnFilterChanged();
        }

        public void SetFromCopy(RowSortEditable rcCopy)
        {
            // The source's size limit is copied along with its entries, and the event fires even
            // when nothing differs.
            _intSizeLimit = rcCopy._intSizeLimit;
            _lstProperties.Clear();
            _intSameColCount = 0;
            for (int intCounter = 0; intCounter < rcCopy._lstProperties.Count; intCounter++)
            {
                Property rcProps = rcCopy._lstProperties[intCounter];
                _lstProperties.Add(new Property(rcProps.Column, rcProps.Direction));
            }
            _intVersion++;
            OnFilterChanged();
        }

        /// <summary>
        /// Compares key by key until one differs; null sorts first, strings compare ordinally
        /// ignoring case, and descending keys negate the result. Rows equal on every key return 0
        /// with no tie-break by row ID, and an empty sort rates all rows equal.
        /// </summary>
        public int Compare(Row x, Row y)
        {
            int intDiff = 0;
            for (int intCounter = 0; intDiff == 0 && intCounter < _lstProperties.Count; intCounter++)
            {
                Property rpt = _lstProperties[intCounter];
                IComparable xValue = rpt.GetValue(x);
                IComparable yValue = rpt.GetValue(y);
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
                        if (xValue is string)
                            intDiff = string.Compare((string)xValue, (string)yValue, StringComparison.OrdinalIgnoreCase);
                        else
                            intDiff = xValue.CompareTo(yValue);
                    }
                }
                if (rpt.Direction == RowSort.Direction.Descending)
                    intDiff *= -1;
            }
            return intDiff;
        }

        private RowSort.Direction RemoveExisting(Column colCompare,bool bCheckExisting)
        {
            RowSort.Direction dirToggle=RowSort.Direction.Descending;
            int intTry = IndexOf(colCompare);
            if (intTry != -1)
            {
                if (bCheckExisting)
                    _intSameColCount = intTry == 0 ? _intSameColCount + 1 : 0;
                else
                    _intSameColCount = 0;
                dirToggle = _lstProperties[intTry].Direction;
                _lstProperties.RemoveAt(intTry);
            }
            else
                _intSameColCount = 0;
            return dirToggle;
        }

        private void Trim(int intSize,bool top)
        {
            // A size of 0 or less disables trimming; top removes from the front, otherwise from
            // the end.
            if (intSize > 0)
            {
                while (_lstProperties.Count > intSize)
                {
                    if (top)
                        _lstProperties.RemoveAt(0);
                    else
                        _lstProperties.RemoveAt(_lstProperties.Count - 1);
                }
            }
        }

        private int IndexOf(Column colCompare)
        {
            // Columns match by ID, not by reference, so distinct Column objects with one ID share
            // a single entry.
            return _lstProperties.FindIndex(ent => ent.Column.ID == colCompare.ID);
        }


        protected internal virtual void OnFilterChanged()
        {
            // Subscribers receive this instance as sender and EventArgs.Empty; the outstanding
            // count clears even when there are no subscribers.
            if (_bHoldEvents)
            {
                _nEventsOutstanding++;
                return;
            }
            _nEventsOutstanding = 0;
            if (_eventSortChanged != null)
                _eventSortChanged(this, EventArgs.Empty);
        }
    }
}
