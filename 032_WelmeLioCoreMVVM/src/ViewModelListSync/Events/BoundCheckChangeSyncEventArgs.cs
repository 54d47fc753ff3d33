/*
 * Event data for a check change: the view model whose check changed, or null when a bulk check set
 * raised one event for many items.
 */
using WelmeLio.Core.Collections.List.Record.Interface;
using WelmeLio.Core.MVVM.ViewModel.BoundTypesSync;

namespace WelmeLio.Core.MVVM.ViewModelListSync.Events
{
 public class BoundCheckChangeSyncEventArgs<TID, TModel>
  where TModel : class, IListItem<TID>
 {
  private readonly ItemCheckSync<TID, TModel> _tItem;

  public BoundCheckChangeSyncEventArgs(ItemCheckSync<TID, TModel> tItem)
  {
   _tItem = tItem;
  }

  public ItemCheckSync<TID, TModel> Item
  {
   get { return _tItem; }
  }
 }
}
