/*
 * Internal contract through which a checkable item reports its check change to its container.
 */
namespace WelmeLio.Core.MVVM.ViewModel.Interfaces
{
  internal interface ICheckableContainer_Int<TModel>
  {
    void NotifyCheckChanged(ICheckableItem<TModel> item);
  }
}
