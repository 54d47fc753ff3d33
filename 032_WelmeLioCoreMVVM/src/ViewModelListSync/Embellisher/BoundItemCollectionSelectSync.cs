/*
 * Extends the bound view-model list with selection queries, bulk selection changes and moving of
 * selected items. Selection lives on each view model's IsSelected. The collection caches the
 * selected count in _intSelectedCount, resets it to -1 whenever selection or membership may have
 * changed, and recounts lazily in SelectedCount. Bulk setters bracket their loop with the
 * HoldState: per-item changes reported through NotifySelectChanged are filtered by EventTest, and
 * one SelectionChanged with a null item is raised when Release returns true. Added items get this
 * collection as their Owner, and removed or cleared items lose it.
 */
using WelmeLio.Core.Events;
using WelmeLio.Core.MVVM.Interface;
using WelmeLio.Core.MVVM.ViewModel.BoundTypesSync;
using WelmeLio.Core.MVVM.ViewModel.Interfaces;
using WelmeLio.Core.MVVM.ViewModelListSync.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace WelmeLio.Core.MVVM.ViewModelListSync.Embellisher
{
    public class BoundItemCollectionSelectSync<TID, TModel, TViewModel> :
        BoundItemCollectionSync<TID, TModel, TViewModel>, ISelectableContainer_Int<TModel>, IListCollectionSelect
        where TID : IEquatable<TID>
        where TModel : class, Collections.List.Record.Interface.IListItem<TID>
        where TViewModel : ItemSelectSync<TID, TModel>, IViewModelItem<TModel>, Collections.Interfaces.IIdenifiable<TID>
    {
        event BoundSelectChangeSyncEventDelegate<TID, TModel, TViewModel> _evntSelectionChanged;
        /// <summary>
        /// Cached number of selected items; -1 means unknown and forces SelectedCount to recount.
        /// </summary>
        int _intSelectedCount = -1;
        /// <summary>
        /// Brackets bulk selection changes; SelectionUpdating is true while its HoldCount is above
        /// zero.
        /// </summary>
        readonly HoldState _holdSelectionChange = new HoldState();

        public BoundItemCollectionSelectSync(Func<TModel, TViewModel> funcCreateDest) : base(funcCreateDest)
        { }

        #region Public Methods

        public int SelectedCount
        {
            get
            {
                if (_intSelectedCount == -1)
                {
                    // Recounts in one pass over the list; for example, three items with two
                    // selected caches 2 until the next reset.
                    _intSelectedCount = this.Count(l => l.IsSelected);
                }

                return _intSelectedCount;
            }
        }

        public bool SelectionUpdating
        {
            get
            {
                return _holdSelectionChange.HoldCount > 0;
            }
        }

        public int FirstSelectedIndex()
        {
            for (int i = 0; i < Count; i++)
            {
                if (this[i].IsSelected)
                {
                    return i;
                }
            }

            return -1;
        }

        public int FirstSelectedIndex(Func<TModel, bool> funcSelect)
        {
            for (int i = 0; i < this.Count; i++)
            {
                // The predicate is called only for selected items, because && stops at an
                // unselected one.
                if (this[i].IsSelected &&
                    funcSelect(this[i].Model))
                {
                    return i;
                }
            }

            return -1;
        }

        public TViewModel FirstSelectedEntry()
        {
            return this.FirstOrDefault(m => m.IsSelected);
        }

        public TViewModel LastSelectedEntry()
        {
            return this.LastOrDefault(m => m.IsSelected);
        }

        public IEnumerable<TModel> GetAllItems()
        {
            // Deferred LINQ: the list is read when the result is enumerated, not when the method
            // is called.
            return this.Select(m => m.Model);
        }

        public IEnumerable<TViewModel> GetSelected()
        {
            return this.Where(m => m.IsSelected);
        }

        public int CountSelected(Func<TModel, bool> funcSelect)
        {
            return this.Count(m => m.IsSelected && funcSelect(m.Model));
        }

        public IEnumerable<TViewModel> GetSelected(Func<TModel, bool> funcSelect)
        {
            return this.Where(m => m.IsSelected && funcSelect(m.Model));
        }

        public IEnumerable<TModel> GetSelectedItems()
        {
            return this.Where(m => m.IsSelected).Select(m => m.Model);
        }

        public void SetSelectedIndex(int intIndexSelect)
        {
            for (int i = 0; i < Count; i++)
            {
                // Every item is assigned, so an index outside 0..Count-1 clears the selection. For
                // example, with three items, index 1 gives false, true, false and -1 gives all
                // false. No hold is taken here, so no closing SelectionChanged with a null item is
                // raised.
                this[i].IsSelected = i == intIndexSelect;
            }

            _intSelectedCount = -1;
        }

        public void SetSelectedItem(TModel tModel)
        {
            foreach (TViewModel m in this)
            {
                // object.Equals uses the model's own Equals; a model not in the list deselects
                // everything.
                m.IsSelected = object.Equals(m.Model, tModel);
            }

            _intSelectedCount = -1;
        }

        public void SetSelectedItems(IEnumerable<TModel> enumModel)
        {
            // The set is built before Hold, so an exception while reading enumModel leaves the
            // hold untouched; duplicate models collapse into one entry.
            HashSet<TModel> setModel = new HashSet<TModel>(enumModel);
            _holdSelectionChange.Hold();

            foreach (TViewModel m in this)
            {
                m.IsSelected = setModel.Contains(m.Model);
            }

            _intSelectedCount = -1;

            if (_holdSelectionChange.Release())
            {
                OnSelectionChanged(null);
            }
        }

        public bool SetSelectedItems(Func<TModel, bool> funcSelect)
        {
            _holdSelectionChange.Hold();

            foreach (TViewModel m in this)
            {
                m.IsSelected = funcSelect(m.Model);
            }

            _intSelectedCount = -1;

            // The return value reports whether the closing SelectionChanged was raised.
            if (_holdSelectionChange.Release())
            {
                OnSelectionChanged(null);
                return true;
            }

            return false;
        }

        public bool UpdateSelectedItems(Func<TModel, bool> funcSelect, bool set)
        {
            _holdSelectionChange.Hold();
            
            foreach (TViewModel m in this)
            {
                // Only items matching the predicate change, and the others keep their state; for
                // example, passing false deselects the matches and leaves every other selection as
                // it is.
                if (funcSelect(m.Model))
                {
                    m.IsSelected = set;
                }
            }

            _intSelectedCount = -1;

            if (_holdSelectionChange.Release())
            {
                OnSelectionChanged(null);
                return true;
            }

            return false;
        }

        public void SelectAllItems(bool bSet)
        {
            _holdSelectionChange.Hold();

            foreach (var m in this)
            {
                m.IsSelected = bSet;
            }

            _intSelectedCount = -1;

            if (_holdSelectionChange.Release())
            {
                OnSelectionChanged(null);
            }
        }

        /// <summary>
        /// The untyped sequences must hold TViewModel instances, otherwise Cast throws when they
        /// are enumerated.
        /// </summary>
        void IListCollectionSelect.UpdateVirtualisedViewItems(IEnumerable enumModelAdd, IEnumerable enumModelRemove)
        {
            UpdateVirtualisedViewItems(enumModelAdd.Cast<TViewModel>(), enumModelRemove.Cast<TViewModel>());
        }

        public void UpdateVirtualisedViewItems(IEnumerable<TViewModel> enumModelAdd, IEnumerable<TViewModel> enumModelRemove)
        {
            if (_holdSelectionChange.Hold())
            {
                // Removals are applied before additions, so a model present in both sequences ends
                // up selected.
                foreach (TModel tModel in enumModelRemove.Select(i => i.Model))
                {
                    // Items are located by the model's ID in this list, so the passed view models
                    // need not be the instances held here; IDs that are not found are skipped.
                    int indexItem = this.IndexOf(tModel.ID);
                    
                    if (indexItem != -1)
                    {
                        this[indexItem].IsSelected = false;
                    }
                }

                foreach (TModel tModel in enumModelAdd.Select(i => i.Model))
                {
                    int indexItem = this.IndexOf(tModel.ID);

                    if (indexItem != -1)
                    {
                        this[indexItem].IsSelected = true;
                    }
                }
            }

            _intSelectedCount = -1;

            if (_holdSelectionChange.Release())
            {
                OnSelectionChanged(null);
            }
        }

        void IListCollectionSelect.UpdateViewItemsNotIn(System.Collections.IEnumerable enumModel, bool bSet)
        {
            UpdateViewItemsNotIn(enumModel.Cast<TViewModel>(), bSet);
        }

        public void UpdateViewItemsNotIn(IEnumerable<TViewModel> enumModel, bool bSet)
        {
            if (_holdSelectionChange.Hold())
            {
                // Membership is tested by model equality: items whose model is in enumModel keep
                // their current selection, and all others get bSet.
                HashSet<TModel> tViewModel = new HashSet<TModel>(enumModel.Select(i => i.Model));

                foreach (TViewModel m in this)
                {
                    if (!tViewModel.Contains(m.Model))
                    {
                        m.IsSelected = bSet;
                    }
                }

                _intSelectedCount = -1;
            }

            if (_holdSelectionChange.Release())
            {
                OnSelectionChanged(null);
            }
        }

        #endregion

        #region Selected Move

        public void SelectionMoveUp()
        {
            // Moving works only when this collection also implements IMoveableCollection<TModel>;
            // otherwise the call does nothing.
            Collections.Interfaces.IMoveableCollection<TModel> moveable = this as Collections.Interfaces.IMoveableCollection<TModel>;

            if (moveable != null)
            {
                // Scans from the first index when moving up, while SelectionMoveDown scans from
                // the last; each passes the selected index with -1 or 1 to MoveItem.
                for (int i = 0; i < Count; i++)
                {
                    if (this[i].IsSelected)
                    {
                        moveable.MoveItem(i, -1);
                    }
                }
            }
        }

        public bool SelectionCanMoveUp()
        {
            if (this is Collections.Interfaces.IMoveableCollection<TModel>)
            {
                if (SelectedCount == 0)
                {
                    return false;
                }

                if (Count < 2)
                {
                    return false;
                }

                // False when the first item is selected; for example, with items 0..2, a selection
                // of {1} gives true but {0, 2} gives false.
                return !this[0].IsSelected;
            }

            return false;
        }

        public void SelectionMoveDown()
        {
            Collections.Interfaces.IMoveableCollection<TModel> moveable = this as Collections.Interfaces.IMoveableCollection<TModel>;

            if (moveable != null)
            {
                for (int i = Count - 1; i >= 0; i--)
                {
                    if (this[i].IsSelected)
                    {
                        moveable.MoveItem(i, 1);
                    }
                }
            }
        }

        public bool SelectionCanMoveDown()
        {
            if (this is Collections.Interfaces.IMoveableCollection<TModel>)
            {
                if (SelectedCount == 0)
                {
                    return false;
                }

                int intCount = Count;

                if (intCount < 2)
                {
                    return false;
                }

                // Mirror of SelectionCanMoveUp: false when the last item is selected; for example,
                // with items 0..2, a selection of {0} gives true and {2} gives false.
                return !this[intCount - 1].IsSelected;
            }

            return false;
        }

        #endregion

        #region SelectionChanged

        public event BoundSelectChangeSyncEventDelegate<TID, TModel, TViewModel> SelectionChanged
        {
            add { _evntSelectionChanged += value; }
            remove { _evntSelectionChanged -= value; }
        }

        protected virtual void OnSelectionChanged(ItemSelectSync<TID, TModel> item)
        {
            // The cache is reset before handlers run, so a handler reading SelectedCount gets a
            // fresh count.
            _intSelectedCount = -1;
            
            if (_evntSelectionChanged != null)
            {
                _evntSelectionChanged(this,
                    new BoundSelectChangeSyncEventArgs<TID, TModel>(item));
            }
        }

        #endregion

        protected override void OnItemAdded(TViewModel tModelView)
        {
            // Owner links the item back to this collection; OnItemRemoving and OnListClearing undo
            // that link.
            IContainerItem_Int itemContainer = tModelView;

            if (itemContainer != null)
            {
                itemContainer.Owner = this;
            }

            // An item added already selected changes the count.
            if (tModelView.IsSelected)
            {
                _intSelectedCount = -1;
            }
        }

        protected override void OnItemRemoving(TViewModel tModelView)
        {
            IContainerItem_Int itemContainer = tModelView;

            if (itemContainer != null)
            {
                itemContainer.Owner = null;
            }

            // Removing an unselected item leaves the count unchanged, so the cache is kept.
            if (tModelView.IsSelected)
            {
                _intSelectedCount = -1;
            }
        }

        protected override void OnListClearing()
        {
            foreach (TViewModel m in this)
            {
                IContainerItem_Int itemContainer = m;

                if (itemContainer != null)
                {
                    itemContainer.Owner = null;
                }
            }

            _intSelectedCount = -1;
        }

        #region ISelectableContainer_Int

        void ISelectableContainer_Int<TModel>.NotifySelectChanged(IViewModelItem<TModel> item)
        {
            // Per-item notifications pass only when the hold's EventTest allows them, and items
            // that are not ItemSelectSync are ignored.
            if (_holdSelectionChange.EventTest())
            {
                ItemSelectSync<TID, TModel> viewItem = item as ItemSelectSync<TID, TModel>;

                if (viewItem != null)
                {
                    OnSelectionChanged(viewItem);
                }
            }
        }

        #endregion

    }
}
