/*
 * Wraps one identifiable model, exposing its ID, and relays the model's PropertyChanged to the
 * owning container. The model is subscribed only while an owner is set, and swapping model or
 * owner unsubscribes first and resubscribes after. Each notification runs the
 * OnModelPropertyChanged hook. The owner is told only if it implements IContainer_Int<TModel> and
 * is not loading.
 */
using WelmeLio.Core.Collections.Extras;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Common;
using WelmeLio.Core.MVVM.ViewModel.Interfaces;
using System.ComponentModel;

namespace WelmeLio.Core.MVVM.ViewModel.BoundTypesSync
{
    public class ItemListSync<TID, TModel> : NotificationObject, IIdenifiable<TID>,
        IViewModelItem<TModel>, IViewModelItem_Int<TModel>, IContainerItem_Int
        where TModel : IIdenifiable<TID>
    {
        #region Private Members

        private TModel _tModel;
        private object _contOwner;

        #endregion

        public ItemListSync(TModel tModel)
        {
            _tModel = tModel;
        }

        public object Owner => _contOwner;

        /// <summary>
        /// Read from the current model on every call, so it follows model swaps.
        /// </summary>
        public TID ID => _tModel.ID;

        public TModel Model => _tModel;

        TModel IViewModelItem_Int<TModel>.Model
        {
            get => _tModel;
            set
            {
                if (!ReferenceEquals(_tModel, value))
                {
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
                if (_contOwner != value)
                {
                    var objOldOwner = _contOwner;
                    // The order matters because both helpers do nothing without an owner: moving
                    // to a null owner unhooks under the old owner and then skips the hook.
                    _UnHookPropertyChanged(Model);
                    _contOwner = value;
                    _HookPropertyChanged(Model);

                    OnOwnerChanged(objOldOwner, _contOwner);
                }
            }
        }

        protected TOwner LocalOwner<TOwner>() where TOwner : class
        {
            return _contOwner as TOwner;
        }

        /// Private methods
        private void _HookPropertyChanged(TModel tModel)
        {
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

            // The hook above still runs while the owner is loading; only the forwarding to the
            // owner is held back.
            if (owner != null && !owner.Loading)
            {
                owner.NotifyModelPropertyChanged(_tModel, e.PropertyName);
            }
        }
    }
}
