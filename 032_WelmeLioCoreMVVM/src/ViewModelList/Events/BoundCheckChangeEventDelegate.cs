/*
 * Handler signature for check changes in a BoundItemCollection, limited to collections whose view
 * models derive from ItemCheck and implement IViewModelItem.
 */
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using WelmeLio.Core.MVVM.ViewModel.Interfaces;

namespace WelmeLio.Core.MVVM.ViewModelList.Events
{
  public delegate void BoundCheckChangeEventDelegate<TModel, TViewModel>(BoundItemCollection<TModel, TViewModel> sender, BoundCheckChangeEventArgs<TModel> args) 
    where TViewModel : ItemCheck<TModel>, IViewModelItem<TModel>;
}
