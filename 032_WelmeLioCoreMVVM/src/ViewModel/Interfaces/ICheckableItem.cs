/*
 * Model-bearing item with a read-only nullable check state, so null is possible besides true and
 * false.
 */
namespace WelmeLio.Core.MVVM.ViewModel.Interfaces
{
  public interface ICheckableItem<TModel> : IViewModelItem<TModel>
  {
    bool? IsChecked { get; }
  }
}
