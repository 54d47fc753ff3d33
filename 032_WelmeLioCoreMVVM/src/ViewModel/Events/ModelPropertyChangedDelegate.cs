/*
 * Event handler signature carrying args for a property change on a model of type TModel.
 */
namespace WelmeLio.Core.MVVM.ViewModel.Events
{
  public delegate void ModelPropertyChangedDelegate<TModel>(object sender, ModelPropertyChangedEventArgs<TModel> args);
}
