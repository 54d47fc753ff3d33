/*
 * Adds a selection flag to the id-keyed list item and tells an owner implementing
 * ISelectableContainer_Int<TModel> about each change.
 */
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.MVVM.ViewModel.Interfaces;

namespace WelmeLio.Core.MVVM.ViewModel.BoundTypesSync
{
    public class ItemSelectSync<TID, TModel> : ItemListSync<TID, TModel>, ISelectableItem where TModel : IIdenifiable<TID>
    {
        #region Private Members

        private bool _isSelected;

        #endregion

        public ItemSelectSync(TModel tModel) : base(tModel)
        {
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (SetAndNotify(ref _isSelected, value, nameof(IsSelected)))
                {
                    // Skipped when the value is unchanged or the owner lacks that interface.
                    MyOwner?.NotifySelectChanged(this);
                }
            }
        }

        /// Private Property
        private ISelectableContainer_Int<TModel> MyOwner => Owner as ISelectableContainer_Int<TModel>;
    }
}
