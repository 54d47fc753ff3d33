/*
 * Internal container contract that reports a loading state and accepts notice of a property change
 * on one model.
 */
namespace WelmeLio.Core.MVVM.ViewModel.Interfaces
{
  internal interface IContainer_Int<TModel>
  {
    bool Loading { get; }
    void NotifyModelPropertyChanged(TModel tModel, string propertyName);
  }
}
