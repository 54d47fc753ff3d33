/*
 * Event data for a selection change, carrying the select-sync view model the change concerns,
 * which is set once at construction and exposed through a read-only property.
 */
using WelmeLio.Core.Collections.List.Record.Interface;
using WelmeLio.Core.MVVM.ViewModel.BoundTypesSync;

namespace WelmeLio.Core.MVVM.ViewModelListSync.Events
{
 public class BoundSelectChangeSyncEventArgs<TID, TModel>
  where TModel : class, IListItem<TID>
 {
  private readonly ItemSelectSync<TID, TModel> _tItem;

  public BoundSelectChangeSyncEventArgs(ItemSelectSync<TID, TModel> tItem)
  {
   _tItem = tItem;
  }

  public ItemSelectSync<TID, TModel> Item
  {
   get { return _tItem; }
  }
 }
}
