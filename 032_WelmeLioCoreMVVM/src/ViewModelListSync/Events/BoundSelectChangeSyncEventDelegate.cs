/*
 * Handler signature for selection changes in a BoundItemCollectionSync keyed by an equatable TID.
 * Models must be reference types implementing IListItem of TID, and view models must derive from
 * ItemSelectSync and implement IViewModelItem and IIdenifiable of TID.
 */
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Collections.List.Record.Interface;
using WelmeLio.Core.MVVM.ViewModel.BoundTypesSync;
using WelmeLio.Core.MVVM.ViewModel.Interfaces;

namespace WelmeLio.Core.MVVM.ViewModelListSync.Events
{
  public delegate void BoundSelectChangeSyncEventDelegate<TID, TModel, TViewModel>(BoundItemCollectionSync<TID, TModel, TViewModel> sender, BoundSelectChangeSyncEventArgs<TID, TModel> args) 
    where TID : System.IEquatable<TID>
    where TModel : class, IListItem<TID>
    where TViewModel : ItemSelectSync<TID, TModel>, IViewModelItem<TModel>, IIdenifiable<TID>;
}
