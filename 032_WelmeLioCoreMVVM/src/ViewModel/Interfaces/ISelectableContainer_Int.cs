/*
 * Internal contract through which an item tells its container that its selection changed.
 */
namespace WelmeLio.Core.MVVM.ViewModel.Interfaces
{
  internal interface ISelectableContainer_Int<TModel>
  {
    void NotifySelectChanged(IViewModelItem<TModel> item);
  }
}
