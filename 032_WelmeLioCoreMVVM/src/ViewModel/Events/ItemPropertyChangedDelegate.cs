/*
 * Event handler signature for an item property change, typed by both model and view model.
 */
namespace WelmeLio.Core.MVVM.ViewModel.Events
{
  public delegate void ItemPropertyChangedDelegate<TModel, TViewModel>(object sender, ItemPropertyChangedEventArgs<TModel, TViewModel> args);
}
