// This class provides a sortable version of BindingList.
// To accomplish this, the class sorts the internal List<T> in place.

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace WelmeLio.Core.Forms.Collections
{
    public class SortedBindingList<T> : BindingList<T>
    {
        /// <summary>
        /// Direction and property of the last ApplySort; RemoveSortCore resets them to Ascending
        /// and null.
        /// </summary>
        private ListSortDirection _sortDirection;
        private PropertyDescriptor _sortProperty;

        /// <summary>
        /// Raises ListChanged event.
        /// </summary>
        /// <param name="intItem">The index of the item that changed.</param>
        public void ItemChanged(int intItem)
        {
            // Only -1, the not-found result of IndexOf, is filtered out; any other index is passed
            // on unchecked.
            if (intItem != -1)
            {
                OnListChanged(new ListChangedEventArgs(ListChangedType.ItemChanged, intItem));
            }
        }

        /// <summary>
        /// Raises ListChanged event.
        /// </summary>
        /// <param name="tChanged">The item in the list that changed.</param>
        public void ItemChanged(T tChanged)
        {
            // Finds the item through BindingList.IndexOf, so when several equal items exist only
            // the first one's index is reported.
            int intIndex = IndexOf(tChanged);

            if (intIndex != -1)
            {
                OnListChanged(new ListChangedEventArgs(ListChangedType.ItemChanged, intIndex));
            }
        }

        /// <summary>
        /// Tells bound controls that ApplySort is available, so they route sort requests to
        /// ApplySortCore.
        /// </summary>
        protected override bool SupportsSortingCore
        {
            get
            {
                return true;
            }
        }

        protected override ListSortDirection SortDirectionCore
        {
            get
            {
                return _sortDirection;
            }
        }

        protected override PropertyDescriptor SortPropertyCore
        {
            get
            {
                return _sortProperty;
            }
        }

        protected override bool IsSortedCore
        {
            get
            {
                // Sortedness is recomputed on every read by checking each neighbouring pair, not
                // kept as a flag. An empty or one-item list, or a null sort property, yields true.
                // Example, ascending 1, 3, 2: the pair 3, 2 compares to +1, so the result is
                // false.
                for(int nIndex = 0; nIndex < Items.Count - 1; nIndex++)
                {
                    T tLeft = Items[nIndex];
                    T tRight = Items[nIndex + 1];

                    if (null != SortPropertyCore)
                    {
                        object oLeftValue = tLeft == null ? null : SortPropertyCore.GetValue(tLeft);
                        object oRightValue = tRight == null ? null : SortPropertyCore.GetValue(tRight);
                        int nCompareResult;

                        // A null left value counts as smaller, and two null values count as equal.
                        if (oLeftValue == null && oRightValue == null)
                        {
                            nCompareResult = 0;
                        }
                        else if (oLeftValue == null)
                        {
                            nCompareResult = -1;
                        }
                        else if (oRightValue == null)
                        {
                            nCompareResult = +1;
                        }
                        else
                        {
                            // Comparer.DefaultInvariant uses IComparable, compares strings with
                            // the invariant culture, and throws ArgumentException when neither
                            // value implements IComparable.
                            nCompareResult = Comparer.DefaultInvariant.Compare(oLeftValue, oRightValue);
                        }

                        if (SortDirectionCore == ListSortDirection.Descending)
                        {
                            nCompareResult = -nCompareResult;
                        }

                        // Only a strictly positive result fails, so two equal neighbouring values
                        // still count as sorted.
                        if (nCompareResult > 0)
                        {
                            return false;
                        }
                    }
                }

                return true;
            }
        }

        protected override void ApplySortCore(PropertyDescriptor prop, ListSortDirection direction)
        {
            // The class declares no constructor, so BindingList's parameterless one backs Items
            // with a List<T>. That makes this cast hold and lets the items be sorted in place.
            List<T> lstItems = (List<T>)Items;

            // Stored before sorting because the comparison delegate reads them back through
            // SortPropertyCore and SortDirectionCore.
            _sortProperty = prop;                
            _sortDirection = direction;

            // List<T>.Sort is not stable, so items with equal keys may change their relative
            // order.
            lstItems.Sort(delegate(T tLeft, T tRight)                          
                {
                    if(null != SortPropertyCore)
                    {
                        object leftValue = tLeft == null ? null : SortPropertyCore.GetValue(tLeft);
                        object rightValue = tRight == null ? null : SortPropertyCore.GetValue(tRight);
                        int result;

                        // Nulls sort first when ascending and, after negation, last when
                        // descending: [B, null, A] becomes [null, A, B] ascending or [B, A, null]
                        // descending.
                        if(leftValue == null && rightValue == null)
                        {
                            result = 0;
                        }
                        else if(leftValue == null)
                        {
                            result = -1;
                        }
                        else if(rightValue == null)
                        {
                            result = 1;
                        }
                        else
                        {
                            result = Comparer.DefaultInvariant.Compare(leftValue, rightValue);
                        }

                        if(SortDirectionCore == ListSortDirection.Descending)
                        {
                            result = -result;
                        }

                        return result;
                    }
                    
                    // With no sort property every pair compares equal.
                    return 0;
                });

            // Sorting Items in place raises no ListChanged events by itself, so a Reset is raised
            // here so bound controls redraw.
            ResetBindings();
        }

        protected override void RemoveSortCore()
        {
            // Only the sort state is cleared; the items keep their current sorted order and no
            // ListChanged event is raised.
            _sortDirection = ListSortDirection.Ascending;
            _sortProperty = null;
        }
    }
}
