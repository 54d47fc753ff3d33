/*
 * Wraps one model for a view-model list and relays the model's PropertyChanged to its owning
 * container. The model is subscribed only while an owner is set: the constructor does not
 * subscribe, assigning an owner does, and swapping the model or owner unsubscribes first and
 * resubscribes after. Each model notification runs the OnModelPropertyChanged hook first, then
 * passes the model and property name to the owner if it implements IContainer_Int<TModel>.
 */
using WelmeLio.Core.Common;
using WelmeLio.Core.MVVM.ViewModel.Interfaces;
using System.ComponentModel;

namespace WelmeLio.Core.MVVM.ViewModel.BoundTypes
{
    public class ItemList<TModel> : NotificationObject, IViewModelItem<TModel>, IViewModelItem_Int<TModel>, IContainerItem_Int
    {
        #region Private Members

        private TModel _tModel;
        private object _contOwner;

        #endregion

        /// Init Private members
        public ItemList(TModel tModel)
        {
            _tModel = tModel;
        }

        public TModel Model => _tModel;

        TModel IViewModelItem_Int<TModel>.Model
        {
            get => _tModel;
            set
            {
                if (!ReferenceEquals(_tModel, value))
                {
                    // Unhooking the old model before the swap keeps only the current model
                    // subscribed.
                    _UnHookPropertyChanged(Model);
                    _tModel = value;
                    _HookPropertyChanged(Model);

                    RaisePropertyChanged(nameof(Model));
                }
            }
        }

        protected virtual void OnOwnerChanged(object objOldOwner, object objNewOwner)
        {
        }

        protected virtual void OnModelPropertyChanged(string propertyName)
        {
        }

        object IContainerItem_Int.Owner
        {
            get => _contOwner;
            set
            {
                // Object operands, so this is a reference comparison.
                if (_contOwner != value)
                {
                    var objOldOwner = _contOwner;
                    // Unhooking must come before the owner changes, because both helpers do
                    // nothing while the owner is null: going from an owner to null unhooks with
                    // the old owner still set, then skips the hook.
                    _UnHookPropertyChanged(Model);
                    _contOwner = value;
                    _HookPropertyChanged(Model);

                    OnOwnerChanged(objOldOwner, _contOwner);
                }
            }
        }

        protected object Owner => _contOwner;

        protected TOwner LocalOwner<TOwner>() where TOwner : class
        {
            return _contOwner as TOwner;
        }

        /// Private methods
        private void _HookPropertyChanged(TModel tModel)
        {
            // With no owner nothing is subscribed, which keeps hook and unhook symmetric.
            if (_contOwner == null)
            {
                return;
            }

            if (tModel is INotifyPropertyChanged hooking)
            {
                hooking.PropertyChanged += _itemWrap_PropertyChanged;
            }
        }

        private void _UnHookPropertyChanged(TModel tModel)
        {
            if (_contOwner == null)
            {
                return;
            }

            if (tModel is INotifyPropertyChanged hooking)
            {
                hooking.PropertyChanged -= _itemWrap_PropertyChanged;
            }
        }

        private void _itemWrap_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var owner = LocalOwner<IContainer_Int<TModel>>();

            OnModelPropertyChanged(e.PropertyName);

            // The stored model is passed on, not the event's sender.
            owner?.NotifyModelPropertyChanged(_tModel, e.PropertyName);
        }
    }
}
