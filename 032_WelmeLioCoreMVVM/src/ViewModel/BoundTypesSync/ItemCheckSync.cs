/*
 * Tri-state check flag for the id-keyed editable item: starts at false and reports each change to
 * an owner implementing ICheckableContainer_Int<TModel>; the class is also an IDropableElement.
 */
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.MVVM.Interface.DragDrop;
using WelmeLio.Core.MVVM.ViewModel.Interfaces;

namespace WelmeLio.Core.MVVM.ViewModel.BoundTypesSync
{
    public class ItemCheckSync<TID, TModel> : ItemEditSync<TID, TModel>, ICheckableItem<TModel>, IDropableElement
        where TModel : IIdenifiable<TID>
    {
        #region Private Members

        private bool? _isChecked = false;

        #endregion

        public ItemCheckSync(TModel tModel) : base(tModel)
        {
        }

        public bool? IsChecked
        {
            get => _isChecked;
            set
            {
                if (SetAndNotify(ref _isChecked, value, nameof(IsChecked)))
                {
                    // Runs only when SetAndNotify reports a change, and only when the owner
                    // implements ICheckableContainer_Int<TModel>.
                    MyOwner?.NotifyCheckChanged(this);
                }
            }
        }

        /// Private Property
        private ICheckableContainer_Int<TModel> MyOwner => Owner as ICheckableContainer_Int<TModel>;
    }
}
