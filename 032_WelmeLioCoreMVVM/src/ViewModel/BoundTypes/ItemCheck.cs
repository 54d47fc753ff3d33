/*
 * Adds a tri-state check flag, starting at false, to the editable item and reports each change to
 * an owner that implements ICheckableContainer_Int<TModel>.
 */
using WelmeLio.Core.MVVM.ViewModel.Interfaces;

namespace WelmeLio.Core.MVVM.ViewModel.BoundTypes
{
    public class ItemCheck<TModel> : ItemEdit<TModel>, ICheckableItem<TModel>
    {
        #region Private Members

        private bool? _isChecked = false;

        #endregion

        public ItemCheck(TModel tModel) : base(tModel)
        {
        }

        public bool? IsChecked
        {
            get => _isChecked;
            set
            {
                if (SetAndNotify(ref _isChecked, value, nameof(IsChecked)))
                {
                    // Called only when SetAndNotify reports a change, and skipped when the owner
                    // lacks that interface.
                    MyOwner?.NotifyCheckChanged(this);
                }
            }
        }

        /// Private Property
        private ICheckableContainer_Int<TModel> MyOwner => Owner as ICheckableContainer_Int<TModel>;
    }
}
