/*
 * Id-keyed editable item whose IsEditing is stored by an IEditableContainer_Int<TModel> owner:
 * without one it reads false and writes are dropped.
 */
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.MVVM.ViewModel.Interfaces;

namespace WelmeLio.Core.MVVM.ViewModel.BoundTypesSync
{
    public class ItemEditSync<TID, TModel> : ItemSelectSync<TID, TModel>, IEditableItem, IEditableItem_Int
        where TModel : IIdenifiable<TID>
    {
        public ItemEditSync(TModel tModel) : base(tModel)
        {
        }

        public bool IsEditing
        {
            get => MyOwner != null && MyOwner.IsItemEditing(this);
            set => MyOwner?.SetEditingItem(value ? this : null);
        }

        void IEditableItem_Int.NotifyIsEditingChanged()
        {
            // The item stores no editing state, so this only prompts bindings to re-read it from
            // the owner.
            RaisePropertyChanged(nameof(IsEditing));
        }

        private IEditableContainer_Int<TModel> MyOwner => Owner as IEditableContainer_Int<TModel>;
    }
}
