/*
 * Extends the editable bound collection with checkbox state: it keeps a lazily computed count of
 * checked view models and raises CheckChanged when checks change. The count is cached with -1
 * meaning unknown, and it is invalidated by adding or removing a checked item, by clearing the
 * list and by every CheckChanged. The bulk setters hold per-item notices around their loop and
 * raise one CheckChanged with a null item when the hold's release reports true. Single-item
 * notices arrive through the explicit interface method.
 */
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Collections.List.Record.Interface;
using WelmeLio.Core.Events;
using WelmeLio.Core.MVVM.ViewModel.BoundTypesSync;
using WelmeLio.Core.MVVM.ViewModel.Interfaces;
using WelmeLio.Core.MVVM.ViewModelListSync.Events;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelmeLio.Core.MVVM.ViewModelListSync.Embellisher
{
 public class BoundItemCollectionCheckSync<TID, TModel, TViewModel> : BoundItemCollectionEditSync<TID, TModel, TViewModel>
  , ICheckableContainer_Int<TModel>
  where TID : IEquatable<TID>
  where TModel : class, IListItem<TID>
  where TViewModel : ItemCheckSync<TID, TModel>, IViewModelItem<TModel>, IIdenifiable<TID>
 {
  event BoundCheckChangeSyncEventDelegate<TID, TModel, TViewModel> _evntCheckChanged;

  /// <summary>
  /// -1 means stale; any non-negative value is the last computed count.
  /// </summary>
  private int _intCheckedCount = -1;
  private readonly HoldState _holdCheckChange = new HoldState();

  public BoundItemCollectionCheckSync(Func<TModel, TViewModel> funcCreateDest)
   : base(funcCreateDest)
  { }

  public int CheckedCount
  {
   get
   {
    // A null IsChecked counts as unchecked, so items set to true, null and false give 1.
    if (_intCheckedCount == -1)
     _intCheckedCount = this.Count(l => l.IsChecked ?? false);

    return _intCheckedCount;
   }
  }

  public IList<TModel> GetCheckedItems()
  {
   return this.Where(m => m.IsChecked ?? false).Select(m => m.Model).ToList();
  }

  /// <summary>
  /// Models missing from the set are unchecked, not left alone, and membership uses TModel's
  /// equality.
  /// </summary>
  public void SetCheckedItems(IEnumerable<TModel> enumItems)
  {
   var setItems = new HashSet<TModel>(enumItems);
   _holdCheckChange.Hold();
   foreach (var vm in this)
    vm.IsChecked = setItems.Contains(vm.Model);

   if (_holdCheckChange.Release())
    OnCheckChanged(null);
  }

  /// <summary>
  /// Only matching items change and the others keep their state; bCheck may be null.
  /// </summary>
  public void SetCheckedItems(IEnumerable<TModel> enumItems, bool? bCheck)
  {
   var setItems = new HashSet<TModel>(enumItems);
   _holdCheckChange.Hold();
   foreach (var vm in this)
   {
    if (setItems.Contains(vm.Model))
     vm.IsChecked = bCheck;
   }

   if (_holdCheckChange.Release())
    OnCheckChanged(null);
  }

  /// <summary>
  /// Every item gets the function's result, including null.
  /// </summary>
  public void SetCheckedItems(Func<TModel, bool?> funcCheck)
  {
   _holdCheckChange.Hold();
   foreach (var vm in this)
    vm.IsChecked = funcCheck(vm.Model);

   if (_holdCheckChange.Release())
    OnCheckChanged(null);
  }

  public void SetCheckedItems(Func<TModel, bool> funcSelect, bool? bCheck)
  {
   _holdCheckChange.Hold();
   foreach (var vm in this)
   {
    if (funcSelect(vm.Model))
     vm.IsChecked = bCheck;
   }

   if (_holdCheckChange.Release())
    OnCheckChanged(null);
  }

  public event BoundCheckChangeSyncEventDelegate<TID, TModel, TViewModel> CheckChanged
  {
   add { _evntCheckChanged += value; }
   remove { _evntCheckChanged -= value; }
  }

  /// <summary>
  /// The cache is cleared before subscribers run, so a handler that reads CheckedCount gets a fresh
  /// count.
  /// </summary>
  protected virtual void OnCheckChanged(ItemCheckSync<TID, TModel> item)
  {
   _intCheckedCount = -1;
   if (_evntCheckChanged != null)
    _evntCheckChanged(this, new BoundCheckChangeSyncEventArgs<TID, TModel>(item));
  }

  protected override void OnItemAdded(TViewModel tModelView)
  {
   // An entry added already ticked changes the count.
   if (tModelView.IsChecked ?? false)
    _intCheckedCount = -1;

   base.OnItemAdded(tModelView);
  }

  protected override void OnItemRemoving(TViewModel tModelView)
  {
   // Only a checked item changes the count when it is removed.
   if (tModelView.IsChecked ?? false)
    _intCheckedCount = -1;

   base.OnItemRemoving(tModelView);
  }

  protected override void OnListClearing()
  {
   _intCheckedCount = -1;
   base.OnListClearing();
  }

  void ICheckableContainer_Int<TModel>.NotifyCheckChanged(ICheckableItem<TModel> item)
  {
   var itemCon = item as ItemCheckSync<TID, TModel>;
   // Items of any other type are ignored; while a bulk set holds notices, the change is only
   // marked for its single event.
   if (itemCon != null && _holdCheckChange.EventTest())
    OnCheckChanged(itemCon);
  }
 }
}
