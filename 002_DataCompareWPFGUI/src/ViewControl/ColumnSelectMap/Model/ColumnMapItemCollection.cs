/*
 * Holds the column mapping rows, each row a left/right column pair, and keeps a change count the
 * UI can test and reset. Rows are found by the left or right column, and two rows count as equal
 * when they share a left column ID or, failing that, a right one. Rows are owned while listed,
 * which lets their property setters report back through _ColumnMapChanged. Clearing helpers either
 * null one side or drop rows that would be left empty.
 */
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using WelmeLio.Core.MVVM.ViewModelList.Embellisher;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace DataCompare.WPFGUI.ViewControl.ColumnSelectMap.Model
{
    public class ColumnMapItemCollection : BoundItemCollectionSelect<ColumnMapItem, ItemSelect<ColumnMapItem>>
    {
        public ColumnMapItemCollection(Func<ColumnMapItem, ItemSelect<ColumnMapItem>> funcCreateDest)
            : base(funcCreateDest, new ColumnMapItemEqualityComparer())
        {
            // Sorts rows with left columns first in ordinal order, then the rows with only a right
            // column.
            SortComparer = new ColumnMapItemComparer();
        }

        /// <summary>
        /// Counts row edits made through _ColumnMapChanged; callers reset it to start a new edit
        /// session.
        /// </summary>
        public void ResetChanged()
        {
            ChangeCount = 0;
        }

        internal bool HasChanged()
        {
            return (ChangeCount > 0);
        }

        /// <summary>
        /// Returns the row already holding this left column, or inserts a new left-only row and
        /// returns the index Insert reports.
        /// </summary>
        public int AddLeft(Column column)
        {
            int intIndex = IndexOf(item => item.LeftColumn == column);

            if (intIndex == -1)
            {
                // The column is set before insertion, so the new row has no owner yet and this
                // assignment is not counted as a change.
                intIndex = Insert(0, new ColumnMapItem { LeftColumn = column });
            }
            return intIndex;
        }

        public int AddRight(Column column)
        {
            int intIndex = IndexOf(item => item.RightColumn == column);

            if (intIndex == -1)
            {
                intIndex = Insert(0, new ColumnMapItem { RightColumn = column });
            }
            return intIndex;
        }

        /// <summary>
        /// Drops every row using the column on either side, so its mapped partner loses the pair
        /// too.
        /// </summary>
        public void Remove(Column column)
        {
            RemoveAll(item => (item.LeftColumn == column) || (item.RightColumn == column));
        }

        public bool ContainsLeft(Column column)
        {
            return FindEntry(item => item.LeftColumn == column) != null;
        }

        public bool ContainsRight(Column column)
        {
            return FindEntry(item => item.RightColumn == column) != null;
        }

        /// <summary>
        /// Unmaps the column from every row where it is on the left but keeps the rows, even ones
        /// left with no columns.
        /// </summary>
        public void ClearMapLeft(Column column)
        {
            for (int i = 0; i < Count; i++)
            {
                ItemSelect<ColumnMapItem> viewItem = this[i];

                if (viewItem.Model.LeftColumn == column)
                {
                    viewItem.Model.LeftColumn = null;
                }
            }
        }

        public void ClearMapRight(Column column)
        {
            for (int i = 0; i < Count; i++)
            {
                ItemSelect<ColumnMapItem> viewItem = this[i];

                if (viewItem.Model.RightColumn == column)
                {
                    viewItem.Model.RightColumn = null;
                }
            }
        }

        /// <summary>
        /// Clears all left mappings: rows with no right column would end up empty, so they are
        /// removed instead. The index advances only for kept rows, since RemoveAt shifts the next
        /// row into place; for rows [L1/-, L2/R2] the first is removed and the second becomes -/R2.
        /// </summary>
        public void ClearRemoveMapLeft()
        {
            int i = 0;

            while (i < Count)
            {
                ItemSelect<ColumnMapItem> viewItem = this[i];

                if (viewItem.Model.RightColumn == null)
                {
                    RemoveAt(i);
                }
                else
                {
                    viewItem.Model.LeftColumn = null;
                    i++;
                }
            }
        }

        /// <summary>
        /// Mirror of ClearRemoveMapLeft for the right side.
        /// </summary>
        public void ClearRemoveMapRight()
        {
            int i = 0;

            while (i < Count)
            {
                ItemSelect<ColumnMapItem> viewItem = this[i];

                if (viewItem.Model.LeftColumn == null)
                {
                    RemoveAt(i);
                }
                else
                {
                    viewItem.Model.RightColumn = null;
                    i++;
                }
            }
        }

        /// <summary>
        /// Removes only rows with neither column set, stepping the index past kept rows.
        /// </summary>
        public void RemoveUnmapped()
        {
            int i = 0;

            while (i < Count)
            {
                ItemSelect<ColumnMapItem> viewItem = this[i];
                bool blnRemove = false;

                if ((viewItem.Model.RightColumn == null) && (viewItem.Model.LeftColumn == null))
                {
                    blnRemove = true;
                }

                if (blnRemove)
                {
                    RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
        }

        protected override void OnItemAdded(ItemSelect<ColumnMapItem> tModelView)
        {
            // Owner is set before the base handling, so the row can report edits from then on.
            tModelView.Model.Owner = this;
            base.OnItemAdded(tModelView);
        }

        protected override void OnItemRemoving(ItemSelect<ColumnMapItem> tModelView)
        {
            // Cleared before removal, so later edits to a detached row do not touch this
            // collection's count.
            tModelView.Model.Owner = null;
            base.OnItemRemoving(tModelView);
        }

        /// <summary>
        /// Detaches every row before the list empties.
        /// </summary>
        protected override void OnListClearing()
        {
            for (int i = 0; i < Count; i++)
            {
                this[i].Model.Owner = null;
            }
            base.OnListClearing();
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedAction changeAction)
        {
            // Accepts only a Reset for this overload; any other action throws.
            if (changeAction != NotifyCollectionChangedAction.Reset)
            {
                throw new System.AccessViolationException();
            }
            base.OnCollectionChanged(changeAction);
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedAction changeAction, ItemSelect<ColumnMapItem> value, int intIndex)
        {
            // Accepts only single-item Add or Remove here; any other action throws.
            if ((changeAction != NotifyCollectionChangedAction.Add) && (changeAction != NotifyCollectionChangedAction.Remove))
            {
                throw new System.AccessViolationException();
            }
            base.OnCollectionChanged(changeAction, value, intIndex);
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedAction changeAction, ItemSelect<ColumnMapItem> value, int intIndex, int oldIndex)
        {
            // Accepts only Move for this overload; any other action throws.
            if (changeAction != NotifyCollectionChangedAction.Move)
            {
                throw new System.AccessViolationException();
            }
            base.OnCollectionChanged(changeAction, value, intIndex, oldIndex);
        }

        /// <summary>
        /// The change is counted even while events are held, so HasChanged still reports it; only
        /// the row refresh is skipped.
        /// </summary>
        internal void _ColumnMapChanged(ColumnMapItem columnMapItem)
        {
            ChangeCount++;

            if (EventsHeld)
            {
                return;
            }

            // A row not found in the list is counted but raises no refresh.
            int intIndex = IndexOf(columnMapItem);

            if (intIndex != -1)
            {
                OnItemModelChanged(this[intIndex], intIndex);
            }
        }
    }
}
