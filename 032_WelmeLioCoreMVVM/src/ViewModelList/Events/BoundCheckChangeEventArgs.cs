/*
 * Carries the item whose check state changed for CheckChanged; BoundItemCollectionCheck passes
 * null after a bulk SetCheckedItems change.
 */
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using WelmeLio.Core.MVVM.ViewModel.Interfaces;

namespace WelmeLio.Core.MVVM.ViewModelList.Events {
    public class BoundCheckChangeEventArgs<TModel> {
        private readonly ItemCheck<TModel> _tItem;

        public BoundCheckChangeEventArgs(ItemCheck<TModel> tItem) {
            _tItem = tItem;
        }

        public ItemCheck<TModel> Item {
            get {
                return _tItem;
            }
        }
    }
}
