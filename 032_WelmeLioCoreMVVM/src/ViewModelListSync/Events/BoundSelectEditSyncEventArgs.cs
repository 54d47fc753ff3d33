/*
 * Event data for a selection edit: the select-sync view model it concerns plus a Cancelled flag.
 * Both are fixed at construction, and the one-argument constructor leaves Cancelled false, the
 * default for bool.
 */
using WelmeLio.Core.Collections.List.Record.Interface;
using WelmeLio.Core.MVVM.ViewModel.BoundTypesSync;

namespace WelmeLio.Core.MVVM.ViewModelListSync.Events
{
 public class BoundSelectEditSyncEventArgs<TID, TModel>
  where TModel : class, IListItem<TID>
 {
  private readonly ItemSelectSync<TID, TModel> _tItem;
  private readonly bool _cancelled;

  public BoundSelectEditSyncEventArgs(ItemSelectSync<TID, TModel> tItem)
  {
   _tItem = tItem;
  }

  public BoundSelectEditSyncEventArgs(ItemSelectSync<TID, TModel> tItem, bool cancelled)
  {
   _tItem = tItem;
   _cancelled = cancelled;
  }

  public ItemSelectSync<TID, TModel> Item
  {
   get { return _tItem; }
  }

  public bool Cancelled
  {
   get { return _cancelled; }
  }
 }
}
