using System;
using System.Collections.Specialized;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Collections.List.Record.Interface;
using WelmeLio.Core.MVVM.ViewModel.Events;
using WelmeLio.Core.MVVM.ViewModel.Interfaces;

namespace WelmeLio.Core.MVVM.ViewModelListSync
{
 public partial class BoundItemCollectionSync<TID, TModel, TViewModel>
 {
  /// <summary>
  /// Updates the entry with the model's ID, moving it if the sort order changed, or adds a new
  /// entry when the ID is unknown. Without actionUpdate the entry takes the new model instance.
  /// </summary>
  private int _AddReplace(TModel tModel, Action<TModel, TModel> actionUpdate)
  {
   TViewModel vm;
   int intIndex = _riIndex.GetIndexByID(tModel.ID);

   if (intIndex != -1)
   {
    vm = _lstItems[intIndex];

    int intNewIndex = intIndex;
    if (_comparerModel != null)
    {
     // Searched after the item is taken out of the list, so the search cannot stop on the item
     // itself. A view without a settable model keeps its old one, so it is placed by that.
     _lstItems.RemoveAt(intIndex);
     _riIndex.Remove(vm);
     intNewIndex = _FindLocation(actionUpdate == null && !(vm is IViewModelItem_Int<TModel>) ? vm.Model : tModel);

     if (intNewIndex < 0)
      intNewIndex = ~intNewIndex;

     _lstItems.Insert(intNewIndex, vm);
     _riIndex.Add(vm, intNewIndex);
     if (intIndex != intNewIndex)
      OnCollectionChanged(NotifyCollectionChangedAction.Move, vm, intNewIndex, intIndex);
    }

    if (actionUpdate != null)
     actionUpdate(tModel, vm.Model);
    else if (vm is IViewModelItem_Int<TModel> viewModelInt)
     viewModelInt.Model = tModel;
    else
     return intNewIndex;

    OnItemModelChanged(vm, intNewIndex);
    OnCollectionChanged(NotifyCollectionChangedAction.Replace, vm, vm, intNewIndex);
    return intNewIndex;
   }

   intIndex = _FindAddLocation(tModel);
   vm = _funcCreateModelView(tModel);
   _lstItems.Insert(intIndex, vm);
   _riIndex.Add(vm, intIndex);
   OnItemAdded(vm);
   OnCollectionChanged(NotifyCollectionChangedAction.Add, vm, intIndex);
   return intIndex;
  }

  /// <summary>
  /// Raises ItemPropertyChanged for the entry holding the model.
  /// </summary>
  protected virtual void OnItemPropertyChanged(TModel tModel, string propertyName)
  {
   int intIndex = _riIndex.GetIndexByID(tModel.ID);
   if (intIndex != -1 && _evntItemPropertyChanged != null)
    _evntItemPropertyChanged(this, new ItemPropertyChangedEventArgs<TModel, TViewModel>(_lstItems[intIndex], propertyName));
  }
 }
}
