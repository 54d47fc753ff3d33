/*
 * Public, read-only access to the model that an item wraps.
 */
namespace WelmeLio.Core.MVVM.ViewModel.Interfaces
{
  public interface IViewModelItem<TModel>
  {
    TModel Model { get; }
  }
}
