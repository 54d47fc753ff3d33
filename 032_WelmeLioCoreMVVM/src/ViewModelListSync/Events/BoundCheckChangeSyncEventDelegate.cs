/*
 * Handler signature for check changes in a BoundItemCollectionSync keyed by an equatable TID.
 * Models must be reference types implementing IListItem of TID, and view models must derive from
 * ItemCheckSync and implement IViewModelItem and IIdenifiable of TID.
 */
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Collections.List.Record.Interface;
using WelmeLio.Core.MVVM.ViewModel.BoundTypesSync;
using WelmeLio.Core.MVVM.ViewModel.Interfaces;

namespace WelmeLio.Core.MVVM.ViewModelListSync.Events
{
  public delegate void BoundCheckChangeSyncEventDelegate<TID, TModel, TViewModel>(BoundItemCollectionSync<TID, TModel, TViewModel> sender, BoundCheckChangeSyncEventArgs<TID, TModel> args)
    where TID : System.IEquatable<TID>
    where TModel : class, IListItem<TID>
    where TViewModel : ItemCheckSync<TID, TModel>, IViewModelItem<TModel>, IIdenifiable<TID>;
}
