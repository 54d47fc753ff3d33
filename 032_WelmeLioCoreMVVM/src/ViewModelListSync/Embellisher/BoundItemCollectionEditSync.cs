/*
 * Adds single-item edit tracking on top of the selection-aware bound collection, so at most one
 * view model is the editing item at a time. SetEditingItem ends the previous edit as cancelled and
 * then begins the new one, raising EndEdit and BeginEdit and asking each item to refresh its
 * editing state. CloseEdit, removal of the editing item and list clearing all clear the editing
 * item and raise EndEdit.
 */
using WelmeLio.Core.MVVM.Interface;
using WelmeLio.Core.MVVM.ViewModel.BoundTypesSync;
using WelmeLio.Core.MVVM.ViewModel.Interfaces;
using WelmeLio.Core.MVVM.ViewModelListSync.Events;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace WelmeLio.Core.MVVM.ViewModelListSync.Embellisher
{
    public class BoundItemCollectionEditSync<TID, TModel, TViewModel> :
        BoundItemCollectionSelectSync<TID, TModel, TViewModel>, IEditableContainer_Int<TModel>
        where TID : IEquatable<TID>
        where TModel : class, Collections.List.Record.Interface.IListItem<TID>
        where TViewModel : ItemSelectSync<TID, TModel>, IViewModelItem<TModel>, Collections.Interfaces.IIdenifiable<TID>
    {
        IViewModelItem<TModel> _itemEditing;
        event BoundSelectEditSyncEventDelegate<TID, TModel, TViewModel> _evntBeginEdit;
        event BoundSelectEditSyncEventDelegate<TID, TModel, TViewModel> _evntEndEdit;

        public BoundItemCollectionEditSync(Func<TModel, TViewModel> funcCreateDest) : base(funcCreateDest)
        { }

        public TViewModel EditingItem
        {
            get
            {
                // Null when nothing is being edited or when the editing item is not a TViewModel.
                return _itemEditing as TViewModel;
            }
        }

        public void CloseEdit(bool editCancelled)
        {
            if (_itemEditing != null)
            {
                var itemEditing = _itemEditing as IEditableItem_Int;

                // The field is cleared before EndEdit and NotifyIsEditingChanged run, so handlers
                // and the item itself already see that no edit is in progress.
                _itemEditing = null;

                if (itemEditing != null)
                {
                    // The cast requires the editing item to derive from ItemSelectSync<TID,
                    // TModel>.
                    OnEndEdit((ItemSelectSync<TID, TModel>)itemEditing, editCancelled);
                    itemEditing.NotifyIsEditingChanged();
                }
            }
        }

        #region BeginEdit

        public event BoundSelectEditSyncEventDelegate<TID, TModel, TViewModel> BeginEdit
        {
            add { _evntBeginEdit += value; }
            remove { _evntBeginEdit -= value; }
        }

        protected virtual void OnBeginEdit(ItemSelectSync<TID, TModel> item)
        {
            if (_evntBeginEdit != null)
            {
                _evntBeginEdit(this,
                    new BoundSelectEditSyncEventArgs<TID, TModel>(item));
            }
        }

        #endregion

        #region EndEdit
                
        public event BoundSelectEditSyncEventDelegate<TID, TModel, TViewModel> EndEdit
        {
            add { _evntEndEdit += value; }
            remove { _evntEndEdit -= value; }
        }

        protected virtual void OnEndEdit(ItemSelectSync<TID, TModel> item, bool editCancelled)
        {
            if (_evntEndEdit != null)
            {
                _evntEndEdit(this,
                    new BoundSelectEditSyncEventArgs<TID, TModel>(item, editCancelled));
            }
        }

        #endregion

        /// <summary>
        /// Removing the editing item, or clearing the list, ends the edit as cancelled.
        /// </summary>
        protected override void OnItemAdded(TViewModel tModelView)
        {
            base.OnItemAdded(tModelView);
        }

        protected override void OnItemRemoving(TViewModel tModelView)
        {
            // Only the item currently being edited triggers CloseEdit, and it runs before the base
            // call clears that item's Owner.
            if (_itemEditing != null && ReferenceEquals(_itemEditing, tModelView))
                CloseEdit(true);
            base.OnItemRemoving(tModelView);
        }

        protected override void OnListClearing()
        {
            // Ending the edit first means EndEdit fires while the items still have this collection
            // as their Owner.
            CloseEdit(true);
            base.OnListClearing();
        }

        #region IEditableContainer_Int

        bool IEditableContainer_Int<TModel>.IsItemEditing(IViewModelItem<TModel> item)
        {
            return _itemEditing == item;
        }

        void IEditableContainer_Int<TModel>.SetEditingItem(IViewModelItem<TModel> item)
        {
            // Setting the same item again does nothing, so no repeated BeginEdit or EndEdit is
            // raised.
            if (_itemEditing != item)
            {
                var itemPrevious = _itemEditing;
                // The field changes before either notification, so when they refresh, the previous
                // item reports not editing and the new item reports editing.
                _itemEditing = item;

                if (itemPrevious != null)
                {
                    var editable = itemPrevious as IEditableItem_Int;

                    if (editable != null)
                    {
                        // Switching to another item, or to null, ends the previous edit as
                        // cancelled.
                        OnEndEdit((ItemSelectSync<TID, TModel>)editable, true);
                        editable.NotifyIsEditingChanged();
                    }
                }

                if (_itemEditing != null)
                {
                    var editable = _itemEditing as IEditableItem_Int;

                    if (editable != null)
                    {
                        OnBeginEdit((ItemSelectSync<TID, TModel>)editable);
                        editable.NotifyIsEditingChanged();
                    }
                }
            }
        }

        #endregion

    }
}
