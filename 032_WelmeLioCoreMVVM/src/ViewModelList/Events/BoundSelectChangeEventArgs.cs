/*
 * Carries the item entering or leaving edit for the BeginEdit and EndEdit events of
 * BoundItemCollectionEdit, which always pass a non-null item.
 */
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using WelmeLio.Core.MVVM.ViewModel.Interfaces;

namespace WelmeLio.Core.MVVM.ViewModelList.Events {
    public class BoundSelectChangeEventArgs<TModel> {
        private readonly ItemSelect<TModel> _tItem;

        public BoundSelectChangeEventArgs(ItemSelect<TModel> tItem) {
            _tItem = tItem;
        }

        public ItemSelect<TModel> Item {
            get {
                return _tItem;
            }
        }
    }
}
