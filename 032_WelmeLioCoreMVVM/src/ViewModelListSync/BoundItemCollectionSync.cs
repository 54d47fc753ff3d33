/*
 * Keeps an ordered list of view models, each built from a model by the factory given to the
 * constructor, and an ID index that maps each view model's ID to its position in that list. With
 * no sort comparer, new items go to the end. With one, Add, Load and the source-based Update place
 * each item by binary search on its model, and positional inserts or replacements are refused.
 * Mutations update the list and the index together, call the overridable OnItemAdded,
 * OnItemRemoving or OnListClearing hooks, and raise CollectionChanged notices that also bump
 * ChangeCount. Bulk Load, Update and set-based removals set Loading while they run, and Load
 * raises one Reset instead of per-item notices.
 */
using WelmeLio.Core.Collections.IDCollection;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Collections.List.Record.Interface;
using WelmeLio.Core.Common;
using WelmeLio.Core.Extensions;
using WelmeLio.Core.MVVM.ViewModel.Events;
using WelmeLio.Core.MVVM.ViewModel.Interfaces;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace WelmeLio.Core.MVVM.ViewModelListSync
{
 public partial class BoundItemCollectionSync<TID, TModel, TViewModel> : NotificationObject,
INotifyCollectionChanged, IReadOnlyList<TViewModel>, IListCollectionSync<TID, TModel>,
 IContainer_Int<TModel>

     where TID : IEquatable<TID>
     where TModel : IListItem<TID>
     where TViewModel : class, IViewModelItem<TModel>, IIdenifiable<TID>
 {
  /// <summary>
  /// Backing store whose order is what the indexers and enumerator expose; it is kept sorted while
  /// a comparer is set.
  /// </summary>
  private readonly List<TViewModel> _lstItems;
  /// <summary>
  /// Maps IDs to positions in _lstItems, so it must be adjusted after every insert or removal
  /// there, or rebuilt when many positions shift at once; otherwise ID lookups return stale
  /// indices.
  /// </summary>
  private readonly IDIndex<TID, TViewModel> _riIndex;
  private readonly Func<TModel, TViewModel> _funcCreateModelView;
  /// <summary>
  /// Null means unsorted: adds append at the end, and positional insert and replace are allowed.
  /// </summary>
  private IComparer<TModel> _comparerModel = null;
  /// <summary>
  /// Bumped by every OnCollectionChanged overload, whether or not anyone is subscribed.
  /// </summary>
  private int _intChangeCount = 0;
  /// <summary>
  /// True only while a bulk Load, Update or set-based removal runs, and cleared in finally blocks
  /// so an exception cannot leave it set.
  /// </summary>
  private bool _bLoading = false;

  public BoundItemCollectionSync(Func<TModel, TViewModel> funcCreateModelView)
  {
   _lstItems = new List<TViewModel>();
   _riIndex = new IDIndex<TID, TViewModel>(_lstItems);
   _funcCreateModelView = funcCreateModelView;
  }

  public int Count
  {
   get { return _lstItems.Count; }
  }

  public int ChangeCount
  {
   get { return _intChangeCount; }
  }

  public bool Loading
  {
   get { return _bLoading; }
  }

  public IComparer<TModel> SortComparer
  {
   get { return _comparerModel; }
   // Assigning a comparer equal to the current one does nothing. A new non-null comparer re-sorts
   // in place, rebuilds the whole index because positions moved, and raises one Reset. Assigning
   // null keeps the current order, but later adds append at the end.
   set
   {
    if (!(Equals(_comparerModel, value)))
    {
     _comparerModel = value;
     if (_comparerModel != null)
     {
      _lstItems.Sort(new ViewModelComparer(_comparerModel));
      _riIndex.Rebuild();
      this.OnCollectionChanged(NotifyCollectionChangedAction.Reset);
     }
    }
   }
  }

  public TViewModel this[int index]
  {
   get { return _lstItems[index]; }
   // Refused while a comparer is set. The whole index is rebuilt because the new view model may
   // carry a different ID than the one it replaces.
   set
   {
    if (_comparerModel != null)
     throw new NotSupportedException("Cannot insert into a sorted list.");

    TViewModel oldValue = _lstItems[index];
    _lstItems[index] = value;
    _riIndex.Rebuild();
    OnCollectionChanged(NotifyCollectionChangedAction.Replace, value, oldValue, index);
   }
  }

  public TViewModel this[TID id]
  {
   get
   {
    int intIndex = _riIndex.GetIndexByID(id);
    return _lstItems[intIndex];
   }
   // The slot is found by the given ID, and the index is then rebuilt because the replacement's ID
   // may differ from it.
   set
   {
    if (_comparerModel != null)
     throw new NotSupportedException("Cannot insert into a sorted list.");

    int intIndex = _riIndex.GetIndexByID(id);
    TViewModel oldValue = _lstItems[intIndex];
    _lstItems[intIndex] = value;
    _riIndex.Rebuild();
    OnCollectionChanged(NotifyCollectionChangedAction.Replace, value, oldValue, intIndex);
   }
  }

  public IEnumerator<TViewModel> GetEnumerator()
  {
   return _lstItems.GetEnumerator();
  }

  IEnumerator IEnumerable.GetEnumerator()
  {
   return _lstItems.GetEnumerator();
  }

  /// <summary>
  /// The new view model is placed by _Add, at the end or in its sorted slot, and that position is
  /// returned; a duplicate ID throws before the list changes.
  /// </summary>
  public int Add(TModel item)
  {
   TViewModel tViewModel = _funcCreateModelView(item);
   int intIndex = _Add(tViewModel);
   RaisePropertyChanged("Count");
   return intIndex;
  }

  public int AddReplace(TModel tModel)
  {
   int intIndex = _AddReplace(tModel, null);
   RaisePropertyChanged("Count");
   return intIndex;
  }

  /// <summary>
  /// Returns the index it was asked for, and throws when a comparer is set.
  /// </summary>
  public int Insert(int intIndex, TModel item)
  {
   TViewModel tViewModel = _funcCreateModelView(item);
   _Insert(intIndex, tViewModel);
   RaisePropertyChanged("Count");
   return intIndex;
  }

  public bool Remove(TID id)
  {
   int intIndex = _riIndex.GetIndexByID(id);
   if (intIndex != -1)
   {
    _RemoveAt(intIndex);
    RaisePropertyChanged("Count");
    return true;
   }
   else
    return false;
  }

  /// <summary>
  /// Unknown IDs are skipped. Each found item is removed with its own Remove notice, and Count is
  /// raised once if anything was removed.
  /// </summary>
  public bool RemoveAll(IEnumerable<TID> enumID)
  {
   int intRemoveCount = 0;
   foreach (TID id in enumID)
   {
    int intIndex = _riIndex.GetIndexByID(id);
    if (intIndex != -1)
    {
     _RemoveAt(intIndex);
     intRemoveCount++;
    }
   }
   if (intRemoveCount > 0)
   {
    RaisePropertyChanged("Count");
    return true;
   }
   return false;
  }

  /// <summary>
  /// The index only advances when an item stays, because a removal shifts the next item into the
  /// current slot.
  /// </summary>
  public bool RemoveAll(Predicate<TModel> predCondition)
  {
   int intRemoveCount = 0;
   int intIndex = 0;
   while (intIndex < _lstItems.Count)
   {
    var vm = _lstItems[intIndex];
    if (predCondition(vm.Model))
    {
     _RemoveAt(intIndex);
     intRemoveCount++;
    }
    else
     intIndex++;
   }

   if (intRemoveCount > 0)
   {
    RaisePropertyChanged("Count");
    return true;
   }

   return false;
  }

  public void RemoveAt(int index)
  {
   _RemoveAt(index);
   RaisePropertyChanged("Count");
  }

  /// <summary>
  /// An empty list returns false and raises nothing; otherwise a single Reset stands in for
  /// per-item notices.
  /// </summary>
  public bool Clear()
  {
   if (_Clear(true))
   {
    RaisePropertyChanged("Count");
    return true;
   }

   return false;
  }

  /// <summary>
  /// Returns default(TModel) when the index reports -1 for the ID.
  /// </summary>
  public TModel Find(TID id)
  {
   int intIndex = _riIndex.GetIndexByID(id);
   if (intIndex != -1)
    return _lstItems[intIndex].Model;

   return default(TModel);
  }

  public TModel Find(Predicate<TModel> predCondition)
  {
   TViewModel viewModel = _lstItems.Find(vm => predCondition(vm.Model));
   if (viewModel != null)
    return viewModel.Model;

   return default(TModel);
  }

  public int IndexOf(TID id)
  {
   return _riIndex.GetIndexByID(id);
  }

  /// <summary>
  /// Looks up by ID, so a different view model with the same ID yields the position of the stored
  /// one.
  /// </summary>
  public int IndexOf(TViewModel viewModel)
  {
   return _riIndex.GetIndexByID(viewModel.ID);
  }

  public int IndexOf(Predicate<TModel> predFind)
  {
   for (int intLoop = 0; intLoop < _lstItems.Count; intLoop++)
   {
    if (predFind(_lstItems[intLoop].Model))
     return intLoop;
   }
   return -1;
  }

  /// <summary>
  /// Clears without an event, then inserts each model at its sorted slot or the end, calling
  /// OnItemAdded per item but raising no per-item notice. One Reset and a Count change follow if
  /// the list had items or any model arrived. Example: two models into an empty list give
  /// intChangeCount 2 and return true, while nothing into an empty list returns false and raises
  /// nothing.
  /// </summary>
  public bool Load(IEnumerable<TModel> enumItems)
  {
   if (enumItems == null)
    return false;

   int intChangeCount = 0;
   try
   {
    _bLoading = true;
    if (this._Clear(false))
     intChangeCount++;

    foreach (TModel tModel in enumItems)
    {
     int intAddLocation = _FindAddLocation(tModel);
     var viewModel = _funcCreateModelView(tModel);
     _lstItems.Insert(intAddLocation, viewModel);
     _riIndex.Add(viewModel, intAddLocation);
     intChangeCount++;
     this.OnItemAdded(viewModel);
    }
   }
   finally
   {
    _bLoading = false;
   }
   if (intChangeCount > 0)
   {
    this.OnCollectionChanged(NotifyCollectionChangedAction.Reset);
    RaisePropertyChanged("Count");
    return true;
   }
   return false;
  }

  /// <summary>
  /// Same as the other Load, except that postProcess runs on each view model after it is indexed
  /// and before OnItemAdded. A one-argument call binds to the first overload, because C# prefers a
  /// candidate that needs no default arguments.
  /// </summary>
  public bool Load(IEnumerable<TModel> enumItems, Action<TViewModel> postProcess = null)
  {
   if (enumItems == null)
    return false;

   int intChangeCount = 0;
   try
   {
    _bLoading = true;
    if (this._Clear(false))
     intChangeCount++;

    foreach (TModel tModel in enumItems)
    {
     int intAddLocation = _FindAddLocation(tModel);
     var viewModel = _funcCreateModelView(tModel);
     _lstItems.Insert(intAddLocation, viewModel);
     _riIndex.Add(viewModel, intAddLocation);
     intChangeCount++;
     if (postProcess != null)
      postProcess(viewModel);

     this.OnItemAdded(viewModel);
    }
   }
   finally
   {
    _bLoading = false;
   }
   if (intChangeCount > 0)
   {
    this.OnCollectionChanged(NotifyCollectionChangedAction.Reset);
    RaisePropertyChanged("Count");
    return true;
   }
   return false;
  }

  /// <summary>
  /// Every enumerated model counts as a change, so a non-empty input always raises Count; no Reset
  /// is raised here.
  /// </summary>
  public bool Update(IEnumerable<TModel> enumItems, Action<TModel, TModel> actionUpdate)
  {
   if (enumItems == null)
    return false;

   int intChangeCount = 0;
   try
   {
    _bLoading = true;

    foreach (TModel tModel in enumItems)
    {
     _AddReplace(tModel, actionUpdate);
     intChangeCount++;
    }
   }
   finally
   {
    _bLoading = false;
   }
   if (intChangeCount > 0)
   {
    RaisePropertyChanged("Count");
    return true;
   }
   return false;
  }

  /// <summary>
  /// Each source goes through _AddUpdate, which updates the existing model when its ID is indexed
  /// and creates a new item otherwise.
  /// </summary>
  public bool Update<TSource>(IEnumerable<TSource> enumItems, Func<TSource, TModel> funcCreate, Action<TSource, TModel> actionUpdate)
   where TSource : IIdenifiable<TID>
  {
   if (enumItems == null)
    return false;

   int intChangeCount = 0;
   try
   {
    _bLoading = true;

    foreach (TSource tSource in enumItems)
    {
     this._AddUpdate(tSource, funcCreate, actionUpdate);
     intChangeCount++;
    }
   }
   finally
   {
    _bLoading = false;
   }
   if (intChangeCount > 0)
   {
    RaisePropertyChanged("Count");
    return true;
   }
   return false;
  }

  /// <summary>
  /// Inlines _RemoveAt so that Loading is set during the per-item Remove notices, each carrying the
  /// index the item held. A null set removes nothing and returns 0.
  /// </summary>
  public int Remove(HashSet<TID> setIDs)
  {
   int intRemoveCount = 0;
   if (setIDs == null)
    return intRemoveCount;

   try
   {
    int intIndex = 0;
    _bLoading = true;
    while (intIndex < _lstItems.Count)
    {
     var vm = _lstItems[intIndex];
     if (setIDs.Contains(vm.ID))
     {
      OnItemRemoving(vm);
      _lstItems.RemoveAt(intIndex);
      _riIndex.Remove(vm);
      OnCollectionChanged(NotifyCollectionChangedAction.Remove, vm, intIndex);
      intRemoveCount++;
     }
     else
      intIndex++;
    }
   }
   finally
   {
    _bLoading = false;
   }
   if (intRemoveCount > 0)
    RaisePropertyChanged("Count");

   return intRemoveCount;
  }

  /// <summary>
  /// Keeps only items whose IDs are in the set. Example: IDs 1, 2, 3 with set {2} remove 1 at index
  /// 0, then 3 at index 1, and return 2.
  /// </summary>
  public int RemoveNot(HashSet<TID> setIDs)
  {
   int intRemoveCount = 0;
   if (setIDs == null)
    return intRemoveCount;

   try
   {
    int intIndex = 0;
    _bLoading = true;
    while (intIndex < _lstItems.Count)
    {
     var vm = _lstItems[intIndex];
     if (setIDs.Contains(vm.ID))
      intIndex++;
     else
     {
      OnItemRemoving(vm);
      _lstItems.RemoveAt(intIndex);
      _riIndex.Remove(vm);
      OnCollectionChanged(NotifyCollectionChangedAction.Remove, vm, intIndex);
      intRemoveCount++;
     }
    }
   }
   finally
   {
    _bLoading = false;
   }
   if (intRemoveCount > 0)
    RaisePropertyChanged("Count");

   return intRemoveCount;
  }

  /// <summary>
  /// Removes from the front one item at a time, so every Remove notice reports index 0, unlike
  /// Clear's single Reset.
  /// </summary>
  public int RemoveAll()
  {
   int intRemoveCount = 0;

   try
   {
    int intIndex = 0;
    _bLoading = true;
    while (intIndex < _lstItems.Count)
    {
     var vm = _lstItems[intIndex];
     OnItemRemoving(vm);
     _lstItems.RemoveAt(intIndex);
     _riIndex.Remove(vm);
     OnCollectionChanged(NotifyCollectionChangedAction.Remove, vm, intIndex);
     intRemoveCount++;
    }
   }
   finally
   {
    _bLoading = false;
   }
   if (intRemoveCount > 0)
    RaisePropertyChanged("Count");

   return intRemoveCount;
  }

  public IEnumerable<TID> AllIDs()
  {
   return _riIndex.GetAllIDs();
  }

  event NotifyCollectionChangedEventHandler _collectionChanged;
  public event NotifyCollectionChangedEventHandler CollectionChanged
  {
   add { _collectionChanged += value; }
   remove { _collectionChanged -= value; }
  }
  /// <summary>
  /// Each overload counts the change before checking for subscribers.
  /// </summary>
  protected virtual void OnCollectionChanged(NotifyCollectionChangedAction changeAction)
  {
   _intChangeCount++;
   if (_collectionChanged != null)
   {
    NotifyCollectionChangedEventArgs args = new NotifyCollectionChangedEventArgs(changeAction);
    _collectionChanged(this, args);
   }
  }

  protected virtual void OnCollectionChanged(NotifyCollectionChangedAction changeAction, TViewModel value, int intIndex)
  {
   _intChangeCount++;
   if (_collectionChanged != null)
   {
    NotifyCollectionChangedEventArgs args = new NotifyCollectionChangedEventArgs(changeAction, value, intIndex);
    _collectionChanged(this, args);
   }
  }

  /// <summary>
  /// When value and oldValue are the same object, the change is counted but no event is raised.
  /// </summary>
  protected virtual void OnCollectionChanged(NotifyCollectionChangedAction changeAction, TViewModel value, TViewModel oldValue, int intIndex)
  {
   _intChangeCount++;
   if (value == oldValue)
    return;

   if (_collectionChanged != null)
   {
    NotifyCollectionChangedEventArgs args = new NotifyCollectionChangedEventArgs(changeAction, value, oldValue, intIndex);
    _collectionChanged(this, args);
   }
  }

  protected virtual void OnCollectionChanged(NotifyCollectionChangedAction changeAction, TViewModel value, int intIndex, int oldIndex)
  {
   _intChangeCount++;
   if (_collectionChanged != null)
   {
    NotifyCollectionChangedEventArgs args = new NotifyCollectionChangedEventArgs(changeAction, value, intIndex, oldIndex);
    _collectionChanged(this, args);
   }
  }

  event ItemModelChangedDelegate<TModel, TViewModel> _evntItemModelChanged;
  public event ItemModelChangedDelegate<TModel, TViewModel> ItemModelChanged
  {
   add { _evntItemModelChanged += value; }
   remove { _evntItemModelChanged -= value; }
  }

  protected virtual void OnItemModelChanged(TViewModel viewModel, int intIndex)
  {
   if (_evntItemModelChanged != null)
   {
    _evntItemModelChanged(this, new ItemModelChangedEventArgs<TModel, TViewModel>(viewModel, intIndex));
   }
  }

  event ItemPropertyChangedDelegate<TModel, TViewModel> _evntItemPropertyChanged;
  public event ItemPropertyChangedDelegate<TModel, TViewModel> ItemPropertyChanged
  {
   add { _evntItemPropertyChanged += value; }
   remove { _evntItemPropertyChanged -= value; }
  }
  protected virtual void OnItemAdded(TViewModel tModelView)
  {}

  protected virtual void OnItemRemoving(TViewModel tModelView)
  {}

  protected virtual void OnListClearing()
  {}

  /// <summary>
  /// The duplicate check runs before any mutation, so a rejected item leaves the list and index
  /// unchanged. With no comparer, the slot is Count, which is an append.
  /// </summary>
  protected int _Add(TViewModel value)
  {
   int intLoc;
   if (_riIndex.Contains(value))
    throw new ArgumentException("An Item with id '" + value.ID + "' already exists on the collection", "TViewModel");

   intLoc = _FindAddLocation(value.Model);

   _lstItems.Insert(intLoc, value);
   _riIndex.Add(value, intLoc);
   OnItemAdded(value);
   OnCollectionChanged(NotifyCollectionChangedAction.Add, value, intLoc);
   return intLoc;
  }

  /// <summary>
  /// Returns the item's final position.
  /// </summary>
  private int _AddUpdate<TSource>(TSource itemSource, Func<TSource, TModel> funcCreate, Action<TSource, TModel> actionUpdate)
   where TSource : IIdenifiable<TID>
  {
   TModel tModel;
   TViewModel vm;
   int intNewLocation;

   int intIndex = _riIndex.GetIndexByID(itemSource.ID);
   if (intIndex != -1)
   {
    vm = _lstItems[intIndex];
    tModel = vm.Model;

    // actionUpdate receives the existing model, and no new view model is created for a known ID.
    actionUpdate(itemSource, vm.Model);
    if (_comparerModel == null)
    {
     intNewLocation = intIndex;
    }
    else
    {
     // Searched after the item is taken out of the list. A negative result is the bitwise complement
     // of the insert point.
     _lstItems.RemoveAt(intIndex);
     _riIndex.Remove(vm);
     // Unlike _FindAddLocation, this does not step past models that compare equal, so the updated
     // item may land before or among its equals.
     intNewLocation = _FindLocation(tModel);

     if (intNewLocation < 0)
      intNewLocation = ~intNewLocation;

     // Reinserted without OnItemAdded, and with no Remove notice for the removal above; a Move
     // from the old index is raised only when the sorted slot differs.
     _lstItems.Insert(intNewLocation, vm);
     _riIndex.Add(vm, intNewLocation);
     if (intIndex != intNewLocation)
      OnCollectionChanged(NotifyCollectionChangedAction.Move, vm, intNewLocation, intIndex);
    }

    // ItemModelChanged gets the final index. The Replace call passes vm as both values, so that
    // overload only bumps ChangeCount and raises no event.
    OnItemModelChanged(vm, intNewLocation);
    OnCollectionChanged(NotifyCollectionChangedAction.Replace, vm, vm, intNewLocation);
   }
   else
   {
    // A new ID goes through funcCreate and the view-model factory, then gets the same placement as
    // _Add, without _Add's duplicate check since the ID lookup just failed.
    tModel = funcCreate(itemSource);
    intNewLocation = _FindAddLocation(tModel);
    vm = _funcCreateModelView(tModel);
    _lstItems.Insert(intNewLocation, vm);
    _riIndex.Add(vm, intNewLocation);
    OnItemAdded(vm);
    OnCollectionChanged(NotifyCollectionChangedAction.Add, vm, intNewLocation);
   }
   return intNewLocation;
  }

  protected void _Insert(int intIndex, TViewModel value)
  {
   if (_comparerModel != null)
    throw new NotSupportedException("Cannot insert into a sorted list.");

   if (_riIndex.Contains(value))
    throw new ArgumentException("An Item with id '" + value.ID + "' already exists on the collection", "TViewModel");

   _lstItems.Insert(intIndex, value);
   _riIndex.Add(value, intIndex);
   OnItemAdded(value);
   OnCollectionChanged(NotifyCollectionChangedAction.Add, value, intIndex);
  }

  /// <summary>
  /// OnItemRemoving runs while the item is still in both the list and the index, and the Remove
  /// notice carries its former index.
  /// </summary>
  protected void _RemoveAt(int intIndex)
  {
   var vm = _lstItems[intIndex];
   OnItemRemoving(vm);
   _lstItems.RemoveAt(intIndex);
   _riIndex.Remove(vm);
   OnCollectionChanged(NotifyCollectionChangedAction.Remove, vm, intIndex);
  }

  /// <summary>
  /// Rebuilding the index from the now-empty list drops every entry. The result tells callers
  /// whether anything was removed, so they can skip Count and Reset on an empty list.
  /// </summary>
  protected bool _Clear(bool fireEvent)
  {
   if (_lstItems.Count > 0)
   {
    OnListClearing();
    _lstItems.Clear();
    _riIndex.Rebuild();
    if (fireEvent)
     OnCollectionChanged(NotifyCollectionChangedAction.Reset);

    return true;
   }

   return false;
  }

  /// <summary>
  /// The lambda compares the captured tModel rather than its first parameter, and there is no walk
  /// past equal models.
  /// </summary>
  private int _FindLocation(TModel tModel)
  {
   return _lstItems.BinarySearch(tModel, (model, item) => _comparerModel.Compare(tModel, item.Model));
  }

  /// <summary>
  /// On a match, the loop steps past every model that compares equal, so new items go after their
  /// equals. Example: with keys [1,3,3,5], adding 3 ends at index 3 whichever 3 the search hits;
  /// adding 4 gets a negative result whose complement is 3.
  /// </summary>
  private int _FindAddLocation(TModel tModel)
  {
   int intAddLocation;
   if (_comparerModel == null)
    intAddLocation = _lstItems.Count;
   else
   {
    intAddLocation = _lstItems.BinarySearch(tModel, (model, item) => _comparerModel.Compare(tModel, item.Model));

    if (intAddLocation < 0)
     intAddLocation = ~intAddLocation;
    else
    {
     do
     {
      intAddLocation++;
     } while (intAddLocation < _lstItems.Count && _comparerModel.Compare(_lstItems[intAddLocation].Model, tModel) == 0);
    }
   }

   return intAddLocation;
  }

  /// <summary>
  /// Forwards a model's property notice to the collection's OnItemPropertyChanged.
  /// </summary>
  void IContainer_Int<TModel>.NotifyModelPropertyChanged(TModel tModel, string propertyName)
  {
   this.OnItemPropertyChanged(tModel, propertyName);
  }

  /// <summary>
  /// Adapts the model comparer to view models so List.Sort can order _lstItems. List.Sort is not
  /// stable, so models that compare equal may change relative order on a re-sort.
  /// </summary>
  class ViewModelComparer : IComparer<TViewModel>
  {
   private readonly IComparer<TModel> _comparerModel;

   public ViewModelComparer(IComparer<TModel> comparerModel)
   {
    _comparerModel = comparerModel;
   }

   public int Compare(TViewModel x, TViewModel y)
   {
    return _comparerModel.Compare(x.Model, y.Model);
   }
  }
 }

}
