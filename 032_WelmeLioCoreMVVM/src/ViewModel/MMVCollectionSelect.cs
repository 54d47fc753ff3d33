using System;
using System.Collections.Generic;
using System.Linq;
using WelmeLio.Core.Collections;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.MVVM.Events;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using WelmeLio.Core.MVVM.ViewModel.Interfaces;
using WelmeLio.Core.Events;

namespace WelmeLio.Core.MVVM.ViewModel
    {
    /// <summary>
    ///     [Modifiable Model-View Collection - Select] Automatically creates a collection of MVVM view entries
    ///     from an observable collection. Also contains selection management logic.
    /// </summary>
    /// <typeparam name="TModel">Model type of collection.</typeparam>
    /// <typeparam name="TModelView">View type, must derive from ItemSelect.</typeparam>
    public class MMVCollectionSelect<TModel, TModelView> : MMVCollectionBase<TModel, TModelView>, IEditableContainer_Int<TModel>
        where TModelView : ItemSelect<TModel>
        {
        #region Interface IModelViewItem<TModel>

        /// <summary>
        /// Holds the single item open for editing across the whole collection; null when nothing is
        /// being edited.
        /// </summary>
        private IViewModelItem<TModel>                                       _itemEditing = null;
        private event SelectChangeEventDelegate<TModel, TModelView> _evntSelectionChanged;
        private event SelectChangeEventDelegate<TModel, TModelView> _evntBeginEdit;
        private event SelectChangeEventDelegate<TModel, TModelView> _evntEndEdit;

        /// <summary>
        /// Cached count of selected entries; -1 means stale and forces a recount on next read.
        /// </summary>
        private int _intSelectedCount = -1;
        private readonly HoldState _holdSelectionChange = new HoldState();

        /// <summary>
        ///     Creates the collection with the observable collection to view, and a function to create the memory entries.
        /// </summary>
        /// <param name="observableSource">Observable collection to source from.</param>
        /// <param name="funcCreateDest">Function to create new model view entries.</param>
        public MMVCollectionSelect(IObservableCollectionIndexed<TModel> observableSource, Func<TModel, TModelView> funcCreateDest)
            : base (observableSource, funcCreateDest)
            {
            }

        /// <summary>
        ///     Retrieves the item that is currently open for editing.
        /// </summary>
        public TModelView EditingItem => _itemEditing as TModelView;

        /// <summary>
        ///     Gets the number of selected entries.
        /// </summary>
        public int SelectedCount
            {
            get
                {
                // Recounts lazily, so any selection change must reset the cache to -1 or this
                // returns an old total.
                if (_intSelectedCount == -1)
                    _intSelectedCount = ItemCollection.Count(l => l.IsSelected);
                return _intSelectedCount;
                }
            }

        /// <summary>
        ///     Gets the first index of the selected item, or -1 if not found.
        /// </summary>
        /// <returns>First selected index of an item, if any.</returns>
        public int FirstSelectedIndex()
            {
            for (int i = 0; i < Count; i++)
                {
                if (this[i].IsSelected)
                    return i;
                }

            return -1;
            }

        /// <summary>
        ///     Retrieves the first item entry in selection.
        /// </summary>
        /// <returns>Selected item entry if any.</returns>
        public TModelView FirstSelectedEntry() => ItemCollection.FirstOrDefault(m => m.IsSelected);

        /// <summary>
        ///     Retrieves all items in the collection.
        /// </summary>
        /// <returns>All items in the collection.</returns>
        public IEnumerable<TModel> GetAllItems() => ItemCollection.Select(m => m.Model);

        /// <summary>
        ///     Retrieves all selected entries.
        /// </summary>
        /// <returns>Iteration of selected entries.</returns>
        public IEnumerable<TModelView> GetSelected() => ItemCollection.Where(m => m.IsSelected);

        /// <summary>
        ///     Retrieves all selected items.
        /// </summary>
        /// <returns>Iteration of selected items.</returns>
        public IEnumerable<TModel> GetSelectedItems() => ItemCollection.Where(m => m.IsSelected).Select(m => m.Model);

        /// <summary>
        ///     Sets the selection, if any, to only the given index provided.
        /// </summary>
        /// <param name="intIndexSelect">Index to set selection to.</param>
        public void SetSelectedIndex(int intIndexSelect)
            {
            // Clears every other entry, so an out-of-range index, such as -1, leaves nothing
            // selected.
            for (int i = 0; i < Count; i++)
                this[i].IsSelected = i == intIndexSelect;
            }

        /// <summary>
        ///     Sets the selection, if any, to only the given item provided.
        /// </summary>
        /// <param name="tModel">Item to set selection to.</param>
        public void SetSelectedItem(TModel tModel)
            {
            // Matches by Equals, so several entries holding equal models all end up selected.
            foreach (var item in ItemCollection)
                item.IsSelected = Equals(item.Model, tModel);
            }

        /// <summary>
        ///     Sets the selection, if any, to only the items given.
        /// </summary>
        /// <param name="enumModel">Iteration of items to select.</param>
        public void SetSelectedItems(IEnumerable<TModel> enumModel)
            {
            // A set gives constant-time lookups; duplicates in the input collapse and an empty
            // input deselects everything.
            var setModel = new HashSet<TModel>(enumModel);
            // Holds per-item notifications so a bulk change raises one SelectionChanged with a
            // null item instead of one per entry.
            _holdSelectionChange.Hold();
            foreach (var item in ItemCollection)
                item.IsSelected = setModel.Contains(item.Model);
            // Raises the single batched event only when Release reports it should; the null
            // argument tells listeners several items may have changed.
            if (_holdSelectionChange.Release())
                OnSelectionChanged(null);
            }

        /// <summary>
        ///     Sets the selection of all items in a collection to the same value.
        /// </summary>
        /// <param name="bSet">Selection setting.</param>
        public void SelectAllItems(bool bSet)
            {
            _holdSelectionChange.Hold();
            foreach (var item in ItemCollection)
                item.IsSelected = bSet;
            if (_holdSelectionChange.Release())
                OnSelectionChanged(null);
            }

        /// <summary>
        ///     Updates the selection for a given set of items being added, and a given set of items being
        ///     removed.
        /// </summary>
        /// <param name="enumModelAdd">Items to add selection to.</param>
        /// <param name="enumModelRemove">Item to remove selection from.</param>
        public void UpdateSelectedItems(IEnumerable<TModel> enumModelAdd, IEnumerable<TModel> enumModelRemove)
            {
            // When an item is in both sets, adding wins, because the add test runs first.
            var setModelAdd = new HashSet<TModel>(enumModelAdd);
            var setModelRemove = new HashSet<TModel>(enumModelRemove);
            _holdSelectionChange.Hold();
            foreach (var item in ItemCollection)
                {
                if (setModelAdd.Contains(item.Model))
                    item.IsSelected = true;
                else if (setModelRemove.Contains(item.Model))
                    item.IsSelected = false;
                }
            if (_holdSelectionChange.Release())
                OnSelectionChanged(null);
            }

        /// <summary>
        ///     If a selection is made in the collection, and can be moved up, then any such selection
        ///     will be moved up. All selected items move up together.
        /// </summary>
        public void SelectionMoveUp()
            {
            // Moving needs a source that supports reordering; otherwise the call does nothing.
            var moveable = ObservableSource as IMoveableCollection<TModel>;
            if (moveable != null)
                {
                // Walks top to bottom so that after item i moves up, the loop does not meet it
                // again at a later index.
                for (int i = 0; i < Count; i++)
                    {
                    if (this[i].IsSelected)
                        moveable.MoveItem(i, -1);
                    }
                }
            }

        /// <summary>
        ///     If a selection is made in the collection, and can be moved up, then any such selection
        ///     will be moved up. All selected items move up together.
        /// </summary>
        /// <returns>True if the selection can move, false otherwise.</returns>
        public bool SelectionCanMoveUp()
            {
            if (ObservableSource is IMoveableCollection<TModel>)
                {
                // Blocks the move when the top entry is selected, which keeps the whole selected
                // block moving together rather than letting lower items pass it.
                if (Count < 2)
                    return false;
                return !this[0].IsSelected;
                }
            return false;
            }

        /// <summary>
        ///     If a selection is made in the collection, and can be moved down, then any such selection
        ///     will be moved down. All selected items move down together.
        /// </summary>
        public void SelectionMoveDown()
            {
            var moveable = ObservableSource as IMoveableCollection<TModel>;
            if (moveable != null)
                {
                // Walks bottom to top, the mirror of the upward move, so each moved item is not
                // met again.
                for (int i = Count - 1; i >= 0; i--)
                    {
                    if (this[i].IsSelected)
                        moveable.MoveItem(i, 1);
                    }
                }
            }

        /// <summary>
        ///     If a selection is made in the collection, and can be moved down, then any such selection
        ///     will be moved down. All selected items move down together.
        /// </summary>
        /// <returns>True if the selection can move, false otherwise.</returns>
        public bool SelectionCanMoveDown()
            {
            if (ObservableSource is IMoveableCollection<TModel>)
                {
                int c = Count;
                if (c < 2)
                    return false;
                // Blocks the move when the last entry is selected, so the selected block stays
                // together.
                return !this[c - 1].IsSelected;
                }
            return false;
            }

        /// <summary>
        ///     If an item is being edited, closes the edit session.
        /// </summary>
        public void CloseEdit()
            {
            // The field is cleared before EndEdit fires, so handlers and the IsEditing re-read
            // already see no item editing.
            if (_itemEditing != null)
                {
                var editItem = _itemEditing as IEditableItem_Int;
                _itemEditing = null;
                if (editItem != null)
                    {
                    OnEndEdit((ItemSelect<TModel>)editItem);
                    editItem.NotifyIsEditingChanged();
                    }
                }
            }
        #endregion // Interface IModelViewCollection<TModel, TModelView>
        #region Event Overrides

        /// <summary>
        ///     Adds event handler to event for listening for selection events.
        /// </summary>
        public event SelectChangeEventDelegate<TModel, TModelView> SelectionChanged
            {
            add { _evntSelectionChanged += value; }
            remove { _evntSelectionChanged -= value; }
            }

        /// <summary>
        ///     Fires when an item changes selection.
        /// </summary>
        protected virtual void OnSelectionChanged(ItemSelect<TModel> item)
            {
            // Any selection change makes the cached count stale.
            _intSelectedCount = -1;
            if (_evntSelectionChanged != null)
                _evntSelectionChanged(this, new SelectChangeEventEventArgs<TModel, TModelView>(item));
            }

        /// <summary>
        ///     Adds event handler to event for listening to when an item is about to begin editing.
        ///     Note, multiple events can fire for both when one item has stopped editing and another one started.
        /// </summary>
        public event SelectChangeEventDelegate<TModel, TModelView> BeginEdit
            {
            add { _evntBeginEdit += value; }
            remove { _evntBeginEdit -= value; }
            }

        /// <summary>
        ///     Fires when an item begins editing.
        /// </summary>
        protected virtual void OnBeginEdit(ItemSelect<TModel> item)
            {
            if (_evntBeginEdit != null)
                _evntBeginEdit(this, new SelectChangeEventEventArgs<TModel, TModelView>(item));
            }

        /// <summary>
        ///     Adds event handler to event for listening to when an item is about to end editing.
        ///     Note, multiple events can fire for both when one item has stopped editing and another one started.
        /// </summary>
        public event SelectChangeEventDelegate<TModel, TModelView> EndEdit
            {
            add { _evntEndEdit += value; }
            remove { _evntEndEdit -= value; }
            }

        /// <summary>
        ///     Fires when an item ends editing.
        /// </summary>
        protected virtual void OnEndEdit(ItemSelect<TModel> item)
            {
            if (_evntEndEdit != null)
                _evntEndEdit(this, new SelectChangeEventEventArgs<TModel, TModelView>(item));
            }

        /// <summary>
        ///     Event that is fired when an item is added to the list.
        /// </summary>
        /// <param name="tModelView"></param>
        protected override void OnItemAdded(TModelView tModelView)
            {
            // Each entry gets this collection as its owner so its selection and edit changes are
            // routed back here.
            var item = (IContainerItem_Int)tModelView;
            if (item != null)
                item.Owner = this;
            }

        /// <summary>
        ///     Event that is fired when an item is about to be removed from the list.
        /// </summary>
        /// <param name="tModelView"></param>
        protected override void OnItemRemoving(TModelView tModelView)
            {
            if (_itemEditing != null && ReferenceEquals(_itemEditing, tModelView))
                CloseEdit();
            var item = (IContainerItem_Int)tModelView;
            if (item != null)
                item.Owner = null;
            // Only a selected item's removal changes the count, so an unselected one leaves the
            // cache valid.
            if (tModelView.IsSelected)
                _intSelectedCount = -1;
            }

        /// <summary>
        ///     Event that is fired when the list is cleared.
        /// </summary>
        protected override void OnListClearing()
            {
            CloseEdit();
            // Detaches owners before the list empties so cleared entries no longer report into
            // this collection.
            foreach (var tModelView in ItemCollection)
                {
                var item = (IContainerItem_Int)tModelView;
                if (item != null)
                    item.Owner = null;
                }
            _intSelectedCount = -1;
            }
        #endregion // Event Overrides
        #region Event Setup

        void ISelectableContainer_Int<TModel>.NotifySelectChanged(IViewModelItem<TModel> item)
            {
            // Drops per-item notices while a bulk update holds them; the bulk method raises one
            // event at the end.
            if (!_holdSelectionChange.EventTest())
                return;
            var select = item as ItemSelect<TModel>;
            if (select != null)
                OnSelectionChanged(select);
            }

        bool IEditableContainer_Int<TModel>.IsItemEditing(IViewModelItem<TModel> item) => _itemEditing == item;

        /// <summary>
        /// Only one item edits at a time: the old item ends editing before the new one begins, and
        /// EndEdit fires before BeginEdit.
        /// </summary>
        void IEditableContainer_Int<TModel>.SetEditingItem(IViewModelItem<TModel> item)
            {
            if (_itemEditing != item)
                {
                var old = _itemEditing;
                // Stored before either event fires, so both items re-read IsEditing against the
                // new state.
                _itemEditing = item;
                if (old != null)
                    {
                    IEditableItem_Int editItem = old as IEditableItem_Int;
                    if (editItem != null)
                        {
                        OnEndEdit((ItemSelect<TModel>)editItem);
                        editItem.NotifyIsEditingChanged();
                        }
                    }
                if (_itemEditing != null)
                    {
                    IEditableItem_Int editItem = _itemEditing as IEditableItem_Int;
                    if (editItem != null)
                        {
                        OnBeginEdit((ItemSelect<TModel>)editItem);
                        editItem.NotifyIsEditingChanged();
                        }
                    }
                }
            }
        #endregion // Event Setup
        }
    }
