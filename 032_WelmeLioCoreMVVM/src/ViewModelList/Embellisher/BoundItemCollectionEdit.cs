/*
 * Tracks at most one view being edited. SetEditingItem, reached through IEditableContainer_Int,
 * swaps the editing item: it raises EndEdit for the old item and BeginEdit for the new one, and
 * calls NotifyIsEditingChanged on each after its event. CloseEdit ends the current edit, and
 * removing the editing view or clearing the list closes it too.
 */
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using WelmeLio.Core.MVVM.ViewModel.Interfaces;
using WelmeLio.Core.MVVM.ViewModelList.Events;
using System;

namespace WelmeLio.Core.MVVM.ViewModelList.Embellisher {
    public class BoundItemCollectionEdit<TModel, TViewModel> : BoundItemCollectionSelect<TModel, TViewModel>, IEditableContainer_Int<TModel>
        where TViewModel : ItemSelect<TModel>, IViewModelItem<TModel> {

        /// <summary>
        /// Null when nothing is being edited. It is set before any notification, so IsItemEditing
        /// already gives the new answer while the events run.
        /// </summary>
        private IViewModelItem<TModel> _itemEditing;

        private event BoundSelectChangeEventDelegate<TModel, TViewModel> _evntBeginEdit;
        private event BoundSelectChangeEventDelegate<TModel, TViewModel> _evntEndEdit;

        public BoundItemCollectionEdit(Func<TModel, TViewModel> funcCreateDest) : base(funcCreateDest) { }

        public TViewModel EditingItem {
            // Null when nothing is being edited or the editing item is not a TViewModel.
            get { return _itemEditing as TViewModel; }
        }

        /// <summary>
        /// The field is cleared before notifying. An item that is not IEditableItem_Int is dropped
        /// without events; an editable one must also be an ItemSelect&lt;TModel&gt;, or the cast
        /// throws.
        /// </summary>
        public void CloseEdit() {
            if (_itemEditing != null) {
                IEditableItem_Int item = _itemEditing as IEditableItem_Int;
                _itemEditing = null;
                if (item != null) {
                    OnEndEdit((ItemSelect<TModel>)item);
                    item.NotifyIsEditingChanged();
                }
            }
        }

        public event BoundSelectChangeEventDelegate<TModel, TViewModel> BeginEdit {
            add { _evntBeginEdit += value; }
            remove { _evntBeginEdit -= value; }
        }

        protected virtual void OnBeginEdit(ItemSelect<TModel> item) {
            if (_evntBeginEdit != null) {
                _evntBeginEdit(this, new BoundSelectChangeEventArgs<TModel>(item));
            }
        }

        public event BoundSelectChangeEventDelegate<TModel, TViewModel> EndEdit {
            add { _evntEndEdit += value; }
            remove { _evntEndEdit -= value; }
        }

        protected virtual void OnEndEdit(ItemSelect<TModel> item) {
            if (_evntEndEdit != null) {
                _evntEndEdit(this, new BoundSelectChangeEventArgs<TModel>(item));
            }
        }

        protected override void OnItemAdded(TViewModel tModelView) {
            base.OnItemAdded(tModelView);
        }

        protected override void OnItemRemoving(TViewModel tModelView) {
            // Removing the editing view ends its edit first, while it is still in the list.
            if (_itemEditing != null && ReferenceEquals(_itemEditing, tModelView)) {
                CloseEdit();
            }
            base.OnItemRemoving(tModelView);
        }

        protected override void OnListClearing() {
            CloseEdit();
            base.OnListClearing();
        }

        bool IEditableContainer_Int<TModel>.IsItemEditing(IViewModelItem<TModel> item) {
            // Compares references, since both sides are interface-typed.
            return _itemEditing == item;
        }

        void IEditableContainer_Int<TModel>.SetEditingItem(IViewModelItem<TModel> item) {
            // Setting the same item again does nothing; null ends the current edit without
            // starting another.
            if (_itemEditing != item) {
                IViewModelItem<TModel> oldItem = _itemEditing;
                _itemEditing = item;

                if (oldItem != null) {
                    if (oldItem is IEditableItem_Int editModelOld) {
                        OnEndEdit((ItemSelect<TModel>)editModelOld);
                        editModelOld.NotifyIsEditingChanged();
                    }
                }

                if (_itemEditing != null) {
                    if (_itemEditing is IEditableItem_Int editModelNew) {
                        OnBeginEdit((ItemSelect<TModel>)editModelNew);
                        editModelNew.NotifyIsEditingChanged();
                    }
                }
            }
        }
    }
}
