/*
 * Internal counterpart of IViewModelItem that lets the wrapped model be replaced through a setter.
 */
namespace WelmeLio.Core.MVVM.ViewModel.Interfaces
{
  internal interface IViewModelItem_Int<TModel>
  {
    TModel Model { get; set; }
  }
}
