using System;
using System.Collections.Generic;
using System.Linq;
using WelmeLio.Core.Events;
using WelmeLio.Core.MVVM.Interface;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using WelmeLio.Core.MVVM.ViewModel.Interfaces;
using WelmeLio.Core.MVVM.ViewModelList.Events;
using WelmeLio.Core.MVVM.ViewModelList.Interface;

namespace WelmeLio.Core.MVVM.ViewModelList.Embellisher
{
    /// <summary>
    /// A bound item collection for selection of items.
    /// </summary>
    /// <remarks>
    /// Design for an extreme number of items (virtualisation).
    /// 
    /// Some selection operations are expensive and should be called (at least indirectly) via a background worker.
    /// 
    /// The design goal:
    /// 
    /// All selected items within the 'viewable region' should be selected/deselected.
    /// This picks up items where there are selected items with indexes that are beyond the end of the collection.
    /// That way, if the user types say 'A' and searches, a bunch of items (both currently displayed and those that are not displayed)
    /// are de-selected when the list is re-populated.
    /// 
    /// </remarks>
    public class BoundItemCollectionSelect<TModel, TViewModel> : BoundItemCollection<TModel, TViewModel>, IBoundItemCollectionSelect, IBoundItemCollection, IListCollectionSelect, ISelectableContainer_Int<TModel>
    where TViewModel : ItemSelect<TModel>, IViewModelItem<TModel>
    {
        public BoundItemCollectionSelect(Func<TModel, TViewModel> funcCreateDest) : base(funcCreateDest) { }
        public BoundItemCollectionSelect(Func<TModel, TViewModel> funcCreateDest, IEqualityComparer<TModel> comparer) : base(funcCreateDest, comparer) { }

        private event BoundSelectChangeEventDelegate<TModel, TViewModel> _evntSelectionChanged;

        // Cached. Becomes invalid on changes to the selection, or any sort of collection change.
        private int _intSelectedCount = -1;

        private readonly HoldState _holdSelectionChange = new HoldState();

        public int SelectedCount
        {
            get { 
                if (_intSelectedCount == -1)
                {
                    // This is a full scan of all items, so on a virtualised list it may force
                    // every item to load.
                    _intSelectedCount = this.Count(l => l.IsSelected);
                }

                return _intSelectedCount; 
            }
        }

        // Search functions.


        public int FirstSelectedIndex()
        {
            for (int intIndex = 0; intIndex < Count; intIndex++)
            {
                if (this[intIndex].IsSelected)
                {
                    return intIndex;
                }
            }

            return -1;
        }

        public int LastSelectedIndex()
        {
            for (int intIndex = this.Count - 1; intIndex >= 0; intIndex--)
            {
                if (this[intIndex].IsSelected)
                {
                    return intIndex;
                }
            }

            return -1;
        }

        /// <summary>
        /// Get the first selected item.
        /// </summary>
        /// <returns>The first selected item. Null if none are selected.</returns>
        /// <remarks>If the first item was from a data control, it won't know if it is fully realized.</remarks>
        public TViewModel FirstSelectedEntry()
        {
            // On a virtualised list this enumerates until the first selected item, so items before
            // it may be loaded.
            return this.FirstOrDefault(m => m.IsSelected);
        }

        /// <summary>
        /// Get the first selected item of the specified type.
        /// </summary>
        /// <typeparam name="T">Type of model to return.</typeparam>
        /// <remarks>If the first item was from a data control, it won't know if it is fully realized.</remarks>
        public T FirstSelectedItem<T>() where T : class
        {
            // The model is cast with 'as', so a selected item whose model is not a T yields null,
            // the same as when nothing is selected.
            return this.Where(m => m.IsSelected).Select(m => m.Model).FirstOrDefault() as T;
        }

        public IEnumerable<T> GetSelectedItems<T>()
        {
            // Cast is deferred, so an InvalidCastException appears only while enumerating, at the
            // first model that is not a T.
            return this.Where(m => m.IsSelected).Select(m => m.Model).Cast<T>();
        }

        /// <summary>
        /// Calling this when loading the backing collection can be expensive if in realtime.
        /// The collection should have a 'background' virtual list, or a list filter, to manage this process.
        /// </summary>
        public IEnumerable<TModel> GetAllItems()
        {
            return this.Select(m => m.Model);
        }

        /// <summary>
        /// Calling this when loading the backing collection can be expensive if in realtime.
        /// The collection should have a 'background' virtual list, or a list filter, to manage this process.
        /// </summary>
        public IEnumerable<TModel> GetAllItems(Func<TModel, bool> funcFilter)
        {
            return this.Where(item => funcFilter(item.Model)).Select(m => m.Model);
        }

        /// <summary>
        /// This is an iterator, so nothing runs until it is enumerated. Count and selection are
        /// read live at each step, so changing the list during enumeration changes the results.
        /// </summary>
        public IEnumerable<int> GetSelectedIndexes(bool reversed)
        {
            if (reversed)
            {
                for (int i = this.Count - 1; i >= 0; i--)
                {
                    if (this[i].IsSelected)
                    {
                        yield return i;
                    }
                }
            }
            else
            {
                for (int i = 0; i < this.Count; i++)
                {
                    if (this[i].IsSelected)
                    {
                        yield return i;
                    }
                }
            }
        }

        public IEnumerable<TViewModel> GetSelected()
        {
            return this.Where(m => m.IsSelected);
        }

        /// <summary>
        /// Get all selected items.
        /// </summary>
        public IEnumerable<TModel> GetSelectedItems()
        {
            return this.Where(m => m.IsSelected).Select(m => m.Model);
        }


        // Selection code.

        /// <summary>
        /// Sets the items selection to the item at this index. Deselects all other items.
        /// </summary>
        /// <param name="intIndexSelect">The index.</param>
        public void SetSelectedIndex(int intIndexSelect)
        {
            for (int i = 0; i < this.Count; i++)
            {
                // An index outside 0..Count-1 deselects every item.
                this[i].IsSelected = (i == intIndexSelect);
            }

            _intSelectedCount = -1;
        }

        /// <summary>
        /// Sets the items selection to a specific item.
        /// </summary>
        /// <param name="tModel">The item to search for and mark selected.</param>
        /// <remarks>Do not call this on all items when the items are coming from a sub-list of a data control. it will force an attempt to load all items.</remarks>
        public void SetSelectedItem(TModel tModel)
        {
            foreach (TViewModel model in this)
            {
                // object.Equals treats two nulls as equal, so passing null selects the items whose
                // model is null.
                model.IsSelected = object.Equals(model.Model, tModel);
            }

            _intSelectedCount = -1;
        }

        public void SetSelectedItems(IEnumerable<TModel> enumModel)
        {
            // Min overhead to query.
            HashSet<TModel> setObjects = new HashSet<TModel>(enumModel);

            // Hold and Release bracket the per-item changes, so listeners get at most one
            // SelectionChanged for the whole batch.
            _holdSelectionChange.Hold();
            foreach (TViewModel model in this)
            {
                model.IsSelected = setObjects.Contains(model.Model);
            }

            _intSelectedCount = -1;
            if (_holdSelectionChange.Release())
            {
                this.OnSelectionChanged(null);
            }
        }

        /// <summary>
        /// Calling this when loading the backing collection can be expensive if in realtime.
        /// The collection should have a 'background' virtual list, or a list filter, to manage this process.
        /// </summary>
        /// <param name="funcCheck">The function to call to set the select state of each item.</param>
        public bool SetSelectedItems(Func<TModel, bool> funcCheck)
        {
            _holdSelectionChange.Hold();
            foreach (TViewModel model in this)
            {
                model.IsSelected = funcCheck(model.Model);
            }

            _intSelectedCount = -1;
            if (_holdSelectionChange.Release())
            {
                this.OnSelectionChanged(null);
                // The return value reports whether the event was raised.
                return true;
            }
            return false;
        }

        /// <summary>
        /// Calling this when loading the backing collection can be expensive if in realtime.
        /// The collection should have a 'background' virtual list, or a list filter, to manage this process.
        /// </summary>
        public void SelectAllItems(bool bSet)
        {
            _holdSelectionChange.Hold();
            using (IEnumerator<TViewModel> enumer = this.GetEnumerator())
            {
                while (enumer.MoveNext())
                {
                    enumer.Current.IsSelected = bSet;
                }
            }

            _intSelectedCount = -1;
            if (_holdSelectionChange.Release())
            {
                this.OnSelectionChanged(null);
            }
        }

        /// <summary>
        /// This function expects IEnumerable of view models.
        /// </summary>
        void IListCollectionSelect.UpdateVirtualisedViewItems(System.Collections.IEnumerable enumModelAdd, System.Collections.IEnumerable enumModelRemove)
        {
            // A non-TViewModel element throws InvalidCastException during the call below, not
            // here.
            this.UpdateVirtualisedViewItems(enumModelAdd.Cast<TViewModel>(), enumModelRemove.Cast<TViewModel>());
        }

        /// <summary>
        /// This function will respond to selection events.
        /// </summary>
        public void UpdateVirtualisedViewItems(IEnumerable<TViewModel> enumModelAdd, IEnumerable<TViewModel> enumModelRemove)
        {
            // Item changes happen only when Hold returns true. The cached count is reset and
            // Release is still called either way, so every Hold is paired with a Release.
            if (_holdSelectionChange.Hold())
            {
                // No GetAll() function to encourage being more selective.
                foreach (TModel model in enumModelRemove.Select(i => i.Model))
                {
                    // IndexOf looks up by model, so a view model from another list still matches
                    // an item here with the same model.
                    int intIndex = this.IndexOf(model);

                    if (intIndex != -1)
                    {
                        this[intIndex].IsSelected = false;
                    }
                }

                foreach (TModel model in enumModelAdd.Select(i => i.Model))
                {
                    int intIndex = this.IndexOf(model);

                    if (intIndex != -1)
                    {
                        this[intIndex].IsSelected = true;
                    }
                }
            }

            _intSelectedCount = -1;
            // Release decides whether one bulk event is raised. The null item tells listeners that
            // many items may have changed, not just one.
            if (_holdSelectionChange.Release())
            {
                this.OnSelectionChanged(null);
            }
        }

        /// <summary>
        /// This function expects IEnumerable of view models.
        /// </summary>
        void IListCollectionSelect.UpdateViewItemsNotIn(System.Collections.IEnumerable enumModel, bool bSet)
        {
            this.UpdateViewItemsNotIn(enumModel.Cast<TViewModel>(), bSet);
        }

        /// <summary>
        /// This function will respond to selection events.
        /// </summary>
        public void UpdateViewItemsNotIn(IEnumerable<TViewModel> enumModel, bool bSet)
        {
            if (_holdSelectionChange.Hold())
            {
                // Items whose model is in the set keep their state. All others are set to bSet.
                HashSet<TModel> setKeeping = new HashSet<TModel>(enumModel.Select(i => i.Model));

                foreach (TViewModel model in this)
                {
                    if (!setKeeping.Contains(model.Model))
                    {
                        model.IsSelected = bSet;
                    }
                }

                _intSelectedCount = -1;
            }

            if (_holdSelectionChange.Release())
            {
                this.OnSelectionChanged(null);
            }
        }

        /// <summary>
        /// Move the selected items to the top of the list.
        /// </summary>
        public void SelectionMoveTop()
        {

            // Scan ascending and put each selected item at the next free top slot. A move to an
            // earlier index does not shift anything still ahead of intSource, so the scan sees
            // every item once. Example: selected at 2 and 5 gives 2 to 0, then 5 to 1, keeping
            // their relative order.
            WelmeLio.Core.Collections.Interfaces.IMoveableCollection<TModel> colDest = this;
            if (colDest != null)
            {
                int intSource = 0;
                int intDest = 0;
                while (intSource < this.Count)
                {
                    if (this[intSource].IsSelected)
                    {
                        colDest.MoveTo(intSource, intDest);
                        ++intDest;
                    }
                    ++intSource;
                }
            }
        }

        /// <summary>
        /// Move the selected items up one.
        /// </summary>
        public void SelectionMoveUp()
        {
            // Does nothing when this collection is not an IMoveableCollection.
            WelmeLio.Core.Collections.Interfaces.IMoveableCollection<TModel> colDest = this;
            if (colDest != null)
            {
                // Ascending order keeps a run of adjacent selected items in order. With 3 and 4
                // selected, 3 moves to 2 first, then 4 moves to 3.
                for (int intSource = 0; intSource < this.Count; intSource++)
                {
                    if (this[intSource].IsSelected)
                    {
                        colDest.MoveItem(intSource, -1);
                    }
                }
            }
        }

        /// <summary>
        /// True if an item is selected and it can move.
        /// </summary>
        public bool SelectionCanMoveUp()
        {
            if (this != null)
            {
                if (SelectedCount == 0)
                {
                    return false;
                }

                // Only one item? No.
                if (this.Count < 2)
                {
                    return false;
                }

                // Only the first item is checked. If it is selected this returns false, even when
                // other selected items could still move up.
                return !this[0].IsSelected;
            }

            return false;
        }

        /// <summary>
        /// Move the selected items down one.
        /// </summary>
        public void SelectionMoveDown()
        {
            WelmeLio.Core.Collections.Interfaces.IMoveableCollection<TModel> colDest = this;
            if (colDest != null)
            {
                // Descending order is the mirror of SelectionMoveUp, so a run of adjacent selected
                // items moves down together and keeps its order.
                for (int intSource = Count - 1; intSource >= 0; intSource--)
                {
                    if (this[intSource].IsSelected)
                    {
                        colDest.MoveItem(intSource, +1);
                    }
                }
            }
        }

        /// <summary>
        /// Move the selected items to the bottom of the list.
        /// </summary>
        public void SelectionMoveBottom()
        {
            WelmeLio.Core.Collections.Interfaces.IMoveableCollection<TModel> colDest = this;
            if (colDest != null)
            {
                // Iterate in reverse order to maintain selection.
                int intSource = Count - 1;
                // Mirror of SelectionMoveTop, filling slots from the end. Example: six items with
                // 1 and 4 selected gives 4 to 5, then 1 to 4, keeping their relative order.
                int intDest = Count - 1;
                while (intSource >= 0)
                {
                    if (this[intSource].IsSelected)
                    {
                        colDest.MoveTo(intSource, intDest);
                        --intDest;
                    }
                    --intSource;
                }
            }
        }

        /// <summary>
        /// True if an item is selected and it can move.
        /// </summary>
        public bool SelectionCanMoveDown()
        {
            if (this != null)
            {
                if (SelectedCount == 0)
                {
                    return false;
                }

                int intListSize = Count;
                // Only one item? No.
                if (intListSize < 2)
                {
                    return false;
                }

                // Only the last item is checked. If it is selected this returns false, even when
                // other selected items could still move down.
                return !this[intListSize - 1].IsSelected;
            }

            return false;
        }

        /// <summary>
        /// Part of IBoundItemCollectionSelect extension. 'SelectionChanged' event.
        /// </summary>
        public event BoundSelectChangeEventDelegate<TModel, TViewModel> SelectionChanged
        {
            add
            {
                _evntSelectionChanged += value;
            }
            remove
            {
                _evntSelectionChanged -= value;
            }
        }

        protected virtual void OnSelectionChanged(ItemSelect<TModel> item)
        {
            // The cache is reset before listeners run, so a handler that reads SelectedCount gets
            // a fresh count.
            _intSelectedCount = -1;
            if (_evntSelectionChanged != null)
            {
                _evntSelectionChanged(this, new BoundSelectChangeEventArgs<TModel>(item));
            }
        }

        protected override void OnItemAdded(TViewModel tModelView)
        {
            // The item is linked back to this collection as its owner. Items that are not
            // IContainerItem_Int are left unlinked.
            IContainerItem_Int model = tModelView;
            if (model != null)
            {
                model.Owner = this;
            }

            // If selected, Need to mark _intSelectedCount invalid.
            if (tModelView.IsSelected)
            {
                _intSelectedCount = -1;
            }
        }

        protected override void OnItemRemoving(TViewModel tModelView)
        {
            // Detach from the previous owner.
            IContainerItem_Int model = tModelView;
            if (model != null)
            {
                // Owner is cleared so a removed item no longer refers to this collection.
                model.Owner = null;
            }

            // If selected, Need to mark _intSelectedCount invalid.
            if (tModelView.IsSelected)
            {
                _intSelectedCount = -1;
            }
        }

        /// <summary>
        /// Any special - removing code/detaching should be done here.
        /// </summary>
        protected override void OnListClearing()
        {
            // This detaches every item before the list is emptied. An empty list does nothing
            // here, apart from resetting the cache.
            foreach (TViewModel model in this)
            {
                IContainerItem_Int itemModel = model;
                if (itemModel != null)
                {
                    itemModel.Owner = null;
                }
            }

            // Assume all were previously set.
            _intSelectedCount = -1;
        }

        void ISelectableContainer_Int<TModel>.NotifySelectChanged(IViewModelItem<TModel> item)
        {
            // When EventTest returns false, this item's notification is dropped. Bulk setters
            // instead raise a single event with a null item after Release.
            if (!_holdSelectionChange.EventTest())
            {
                return;
            }

            // Items that are not ItemSelect raise no event.
            ItemSelect<TModel>  model = item as ItemSelect<TModel>;
            if (model != null)
            {
                OnSelectionChanged(model);
            }
        }
    }
}
