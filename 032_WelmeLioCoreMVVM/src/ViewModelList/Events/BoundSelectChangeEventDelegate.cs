/*
 * Handler signature for selection changes in a BoundItemCollection, limited to collections whose
 * view models derive from ItemSelect and implement IViewModelItem.
 */
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using WelmeLio.Core.MVVM.ViewModel.Interfaces;

namespace WelmeLio.Core.MVVM.ViewModelList.Events
{
  public delegate void BoundSelectChangeEventDelegate<TModel, TViewModel>(BoundItemCollection<TModel, TViewModel> sender, BoundSelectChangeEventArgs<TModel> args)
    where TViewModel : ItemSelect<TModel>, IViewModelItem<TModel>;
}
