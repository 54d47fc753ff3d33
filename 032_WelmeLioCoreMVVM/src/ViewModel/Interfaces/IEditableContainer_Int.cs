/*
 * Internal selectable container that also tracks an editing item: it answers whether a given item
 * is that item and sets which item is.
 */
namespace WelmeLio.Core.MVVM.ViewModel.Interfaces
{
  internal interface IEditableContainer_Int<TModel> : ISelectableContainer_Int<TModel>
  {
    bool IsItemEditing(IViewModelItem<TModel> item);
    void SetEditingItem(IViewModelItem<TModel> item);
  }
}
