/*
 * Event handler signature for a change of an item's model, typed by model and view model.
 */
namespace WelmeLio.Core.MVVM.ViewModel.Events
{
  public delegate void ItemModelChangedDelegate<TModel, TViewModel>(object sender, ItemModelChangedEventArgs<TModel, TViewModel> args);
}
