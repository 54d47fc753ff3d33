/*
 * Gives an item an IsEditing flag held by its IEditableContainer_Int<TModel> owner, not by the
 * item; without such an owner it reads false and writes are dropped.
 */
using WelmeLio.Core.MVVM.ViewModel.Interfaces;

namespace WelmeLio.Core.MVVM.ViewModel.BoundTypes
{
    public class ItemEdit<TModel> : ItemSelect<TModel>, IEditableItem, IEditableItem_Int
    {
        public ItemEdit(TModel tModel) : base(tModel)
        {
        }

        public bool IsEditing
        {
            get => MyOwner != null && MyOwner.IsItemEditing(this);
            // True makes this the owner's editing item and false passes null to clear it.
            set => MyOwner?.SetEditingItem(value ? this : null);
        }

        void IEditableItem_Int.NotifyIsEditingChanged()
        {
            RaisePropertyChanged(nameof(IsEditing));
        }

        private IEditableContainer_Int<TModel> MyOwner => Owner as IEditableContainer_Int<TModel>;
    }
}
