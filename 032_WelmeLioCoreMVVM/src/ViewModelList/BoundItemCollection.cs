/*
 * Keeps a list of view models, each made from a model by a factory delegate, in step with an index
 * object that maps models to their positions, and reports changes through CollectionChanged and a
 * Count property change. When SortComparer is set, adds and inserts go to the sorted position
 * found by binary search, and moves or indexed sets throw; otherwise views are appended or placed
 * where asked. Each edit changes the list and the index object together, calls a subclass hook,
 * then raises its event. HoldEvents stops change events until ReleaseEvents raises one Reset, and
 * ChangeCount counts the events that were not held.
 */
using WelmeLio.Core.Collections.Extras;
using WelmeLio.Core.Collections.IDCollection;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Common;
using WelmeLio.Core.Events;
using WelmeLio.Core.Extensions;
using WelmeLio.Core.MVVM.ViewModel.Events;
using WelmeLio.Core.MVVM.ViewModel.Interfaces;
using WelmeLio.Core.MVVM.ViewModelList.Interface;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace WelmeLio.Core.MVVM.ViewModelList {
    public class BoundItemCollection<TModel, TViewModel> : NotificationObject, INotifyCollectionChanged, IMoveableCollection<TModel>, IReadOnlyList<TViewModel>, IBoundItemCollection
        where TViewModel : class, IViewModelItem<TModel> {
        /// <summary>
        /// Holds the view models in display order; positions here are the ones reported in events
        /// and returned by IndexOf.
        /// </summary>
        private readonly List<TViewModel> _lstItems;
        /// <summary>
        /// Maps each model to its slot in _lstItems; it reads models back through the accessor
        /// given in the constructor, so it must be rebuilt or told of each insert, move and
        /// removal.
        /// </summary>
        private readonly IndexObject<TModel> _indexObject;
        private readonly Func<TModel, TViewModel> _funcCreateModelView;
        /// <summary>
        /// Null means unsorted; a non-null comparer sends every add and insert to its sorted
        /// position.
        /// </summary>
        private IComparer<TModel> _comparerModel;
        /// <summary>
        /// Bumped in OnCollectionChanged after the hold check, and by OnItemModelChanged even while
        /// events are held.
        /// </summary>
        private int _intChangeCount;

        /// <summary>
        /// Without an explicit equality comparer, models are matched with
        /// ReferenceComparer&lt;TModel&gt;.Default.
        /// </summary>
        public BoundItemCollection(Func<TModel, TViewModel> funcCreateModelView) : this(funcCreateModelView, ReferenceComparer<TModel>.Default) { }

        private readonly HoldState _holdChange = new HoldState();

        public BoundItemCollection(Func<TModel, TViewModel> funcCreateModelView, IEqualityComparer<TModel> comparer) {
            _lstItems = new List<TViewModel>();
            // The accessor reads the model of the view at slot i, so lookups follow the list's
            // current contents; the comparer decides when two models count as the same entry.
            _indexObject = new IndexObject<TModel>(_lstItems, (list, i) => ((List<TViewModel>)list)[i].Model, comparer);
            _funcCreateModelView = funcCreateModelView;
        }
        public int Count {
            get { return _lstItems.Count; }
        }

        public int ChangeCount {
            get { return _intChangeCount; }
            // Subclasses may reset or adjust the count through this protected setter.
            protected set { _intChangeCount = value; }
        }


        public IComparer<TModel> SortComparer {
            get { return _comparerModel; }
            // A new non-null comparer re-sorts at once, rebuilds the index and raises Reset;
            // setting null keeps the current order and raises nothing, and an equal comparer
            // changes nothing.
            set {
                if (!object.Equals(_comparerModel, value)) {
                    _comparerModel = value;
                    if (_comparerModel != null) {
                        _lstItems.Sort(new ViewModelComparer(_comparerModel));
                        _indexObject.Rebuild();
                        OnCollectionChanged(NotifyCollectionChangedAction.Reset);
                    }
                }
            }
        }


        public TViewModel this[int index] {
            get { return _lstItems[index]; }
            // Throws on a sorted list, since a view placed in an arbitrary slot could break the
            // order. The whole index is rebuilt because the model at this slot changes;
            // OnItemAdded and OnItemRemoving are not called for either view.
            set {
                if (_comparerModel != null) {
                    throw new NotSupportedException("Cannot insert into a sorted list.");
                } else {
                    TViewModel oldValue = _lstItems[index];
                    _lstItems[index] = value;
                    _indexObject.Rebuild();
                    OnCollectionChanged(NotifyCollectionChangedAction.Replace, value, oldValue, index);
                }

            }
        }
        object IBoundItemCollection.this[int index] {
            get { return _lstItems[index]; }
            // The value is cast with as, so anything other than a TViewModel reaches the typed
            // setter as null.
            set { this[index] = value as TViewModel; }
        }


        public TViewModel this[TModel model] {
            get {
                // GetIndex gives -1 for an unknown model, and the list indexer then throws
                // ArgumentOutOfRangeException.
                int intIndex = _indexObject.GetIndex(model);
                return _lstItems[intIndex];
            }
            set {
                int intIndex = _indexObject.GetIndex(model);
                // Goes through the position setter, so the same sorted-list restriction applies.
                this[intIndex] = value;
            }
        }

        public IEnumerator<TViewModel> GetEnumerator() {
            return _lstItems.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator() {
            return _lstItems.GetEnumerator();
        }


        #region HoldableEvent implementation

        /// <summary>
        /// True while the hold state's EventTest fails, that is, while OnCollectionChanged drops
        /// events.
        /// </summary>
        public bool EventsHeld { get { return !_holdChange.EventTest(); } }

        public bool HoldEvents() {
            return _holdChange.Hold();
        }

        /// <summary>
        /// A Reset is raised when the release reports true, because adds, moves and removals made
        /// while held raised no event.
        /// </summary>
        public bool ReleaseEvents() {
            if (_holdChange.Release()) {
                OnCollectionChanged(NotifyCollectionChangedAction.Reset);
                return true;
            } else
                return false;
        }

        #endregion
        #region Editing

        /// <summary>
        /// Re-sorts with the current comparer and raises one Reset; an unsorted list is left alone
        /// and raises nothing.
        /// </summary>
        public void SortDirect() {
            if (_comparerModel != null) {
                _lstItems.Sort(new ViewModelComparer(_comparerModel));
                _indexObject.Rebuild();
                OnCollectionChanged(NotifyCollectionChangedAction.Reset);
            }
        }

        /// <summary>
        /// Returns where the view landed: the end when unsorted, otherwise after any views whose
        /// models compare equal.
        /// </summary>
        public int Add(TViewModel modelView) {
            int ret = _Add(modelView);

            RaisePropertyChanged("Count");

            return ret;
        }

        public int Add(TModel item) {
            TViewModel modelView = _funcCreateModelView.Invoke(item);

            int ret = _Add(modelView);

            RaisePropertyChanged("Count");

            return ret;
        }

        /// <summary>
        /// Updates the view of a model already present, matched by the equality comparer, or adds a
        /// new view; returns the final position.
        /// </summary>
        public int AddReplace(TModel tModel) {
            int ret = _AddReplace(tModel, null);

            RaisePropertyChanged("Count");

            return ret;
        }

        /// <summary>
        /// Each model raises its own Add event, but Count is announced once; an empty sequence
        /// returns false.
        /// </summary>
        public bool AddRange(IEnumerable<TModel> enumItems) {
            int intChanges = 0;

            foreach (TModel tModel in enumItems) {
                TViewModel modelView = _funcCreateModelView.Invoke(tModel);
                _Add(modelView);
                intChanges++;
            }

            if (intChanges > 0) {
                RaisePropertyChanged("Count");
                return true;
            } else
                return false;
        }

        /// <summary>
        /// Returns -1 and changes nothing when the item is not a TModel.
        /// </summary>
        int IBoundItemCollection.Insert(int intIndex, object item) {
            if (item is TModel tModel)
                return Insert(intIndex, tModel);
            else
                return -1;
        }
        /// <summary>
        /// On a sorted list the requested index is ignored and the sorted position is returned
        /// instead.
        /// </summary>
        public int Insert(int intIndex, TModel item) {
            TViewModel modelView = _funcCreateModelView.Invoke(item);

            if (_comparerModel != null) {
                intIndex = _Add(modelView);
            } else {
                _Insert(intIndex, modelView);
            }

            RaisePropertyChanged("Count");

            return intIndex;
        }

        public bool Remove(TModel tModel) {
            int intIndex = _indexObject.GetIndex(tModel);
            if (intIndex != -1) {
                _RemoveAt(intIndex);

                RaisePropertyChanged("Count");
                return true;
            } else
                return false;
        }

        public void RemoveAt(int index) {
            _RemoveAt(index);

            RaisePropertyChanged("Count");
        }

        /// <summary>
        /// The index advances only when nothing was removed, since a removal shifts the next view
        /// into slot i; for models [a,b,c] with a and b matching, slot 0 is tested three times: a,
        /// b, then c.
        /// </summary>
        public bool RemoveAll(Predicate<TModel> predCondition) {
            int intChanges = 0;

            for (int i = 0; i < _lstItems.Count;) {
                if (predCondition(_lstItems[i].Model)) {
                    _RemoveAt(i);
                    intChanges++;
                } else
                    i++;
            }
            if (intChanges > 0) {
                RaisePropertyChanged("Count");
                return true;
            } else
                return false;
        }

        /// <summary>
        /// Moves throw NotSupportedException on a sorted list; the result is false when from and to
        /// are equal.
        /// </summary>
        public bool MoveTo(int intIndexFrom, int intIndexTo) {
            return _Move(intIndexFrom, intIndexTo);
        }
        public bool MoveTo(TModel item, int intIndexTo) {
            int intIndexFrom = _indexObject.GetIndex(item);
            if (intIndexFrom != -1) {
                return _Move(intIndexFrom, intIndexTo);
            } else
                return false;
        }

        /// <summary>
        /// Moves by a relative offset: an item at 2 with amount -1 ends at 1. The target must lie
        /// within 0..Count-1, or the list insert throws.
        /// </summary>
        public bool MoveItem(TModel item, int intAmount) {
            int intIndexFrom = _indexObject.GetIndex(item);
            if (intIndexFrom != -1) {
                return _Move(intIndexFrom, intIndexFrom + intAmount);
            } else
                return false;
        }

        public bool MoveItem(int intIndexFrom, int intAmount) {
            return _Move(intIndexFrom, intIndexFrom + intAmount);
        }

        /// <summary>
        /// Returns false and raises nothing when already empty; otherwise raises a Reset and a
        /// Count change.
        /// </summary>
        public bool Clear() {
            if (_Clear(true)) {
                RaisePropertyChanged("Count");
                return true;
            } else
                return false;
        }

        #endregion
        #region Info

        /// <summary>
        /// Returns default(TModel) when nothing matches, which cannot be told apart from a matching
        /// default model.
        /// </summary>
        public TModel Find(Predicate<TModel> predCondition) {
            TViewModel viewItem = _lstItems.Find((vm) => predCondition(vm.Model));
            return viewItem != null ? viewItem.Model : default(TModel);
        }

        /// <summary>
        /// Looks up through the index object, so it uses the collection's equality comparer instead
        /// of scanning.
        /// </summary>
        public TViewModel FindEntry(TModel item) {
            int intIndex = _indexObject.GetIndex(item);
            if (intIndex != -1) {
                return _lstItems[intIndex];
            } else
                return null;
        }

        public TViewModel FindEntry(Predicate<TModel> predCondition) {
            TViewModel viewItem = _lstItems.Find((vm) => predCondition(vm.Model));
            return viewItem != null ? viewItem : null;
        }

        /// <summary>
        /// Returns the model, not the view, at that position.
        /// </summary>
        public object ItemAt(int index) {
            return _lstItems[index].Model;
        }

        public int IndexOf(TModel item) {
            return _indexObject.GetIndex(item);
        }

        /// <summary>
        /// Finds the view by its model, so a different view holding an equal model yields that
        /// model's position.
        /// </summary>
        public int IndexOf(TViewModel modelView) {
            return _indexObject.GetIndex(modelView.Model);
        }

        public int IndexOf(Predicate<TModel> predFind) {
            for (int i = 0; i < _lstItems.Count; i++) {
                if (predFind(_lstItems[i].Model))
                    return i;
            }
            return -1;
        }

        #endregion
        #region Loading

        /// <summary>
        /// A null source is ignored. If an element is not a TModel, Cast throws
        /// InvalidCastException during the loop in Load, after the old items are already cleared.
        /// </summary>
        void IBoundItemCollection.Load(IEnumerable sender) {
            if (sender == null)
                return;

            Load(sender.Cast<TModel>());
        }
        /// <summary>
        /// Replaces the contents in one batch: clears without an event, inserts each view at its
        /// add position with OnItemAdded but no per-item event, then raises a single Reset and
        /// Count change. Returns false for null input, or when the list was already empty and the
        /// input has no items.
        /// </summary>
        public bool Load(IEnumerable<TModel> enumItems) {
            if (enumItems == null)
                return false;

            int intChanges = 0;

            if (_Clear(false)) {
                intChanges++;
            }

            foreach (TModel tModel in enumItems) {
                int intIndex = _FindAddLocation(tModel);
                TViewModel item = _funcCreateModelView.Invoke(tModel);
                _lstItems.Insert(intIndex, item);
                _indexObject.Add(tModel, intIndex);
                OnItemAdded(item);
                intChanges++;
            }

            if (intChanges > 0) {
                OnCollectionChanged(NotifyCollectionChangedAction.Reset);
                RaisePropertyChanged("Count");
                return true;
            }

            return false;
        }
        #endregion
        #region	Collection Changed


        private event NotifyCollectionChangedEventHandler _collectionChanged;

        public event NotifyCollectionChangedEventHandler CollectionChanged {
            add { _collectionChanged += value; }
            remove { _collectionChanged -= value; }
        }

        /// <summary>
        /// Changes made while events are held are dropped here and not counted; ReleaseEvents
        /// covers them with one Reset.
        /// </summary>
        protected virtual void OnCollectionChanged(NotifyCollectionChangedAction changeAction) {
            if (!_holdChange.EventTest())
                return;

            _intChangeCount++;

            //fire the event
            if (_collectionChanged != null) {
                NotifyCollectionChangedEventArgs eArgCollectionChanged = new NotifyCollectionChangedEventArgs(changeAction);
                _collectionChanged(this, eArgCollectionChanged);
            }
        }
        protected virtual void OnCollectionChanged(NotifyCollectionChangedAction changeAction, TViewModel value, int intIndex) {
            if (!_holdChange.EventTest())
                return;

            _intChangeCount++;

            //fire the event
            if (_collectionChanged != null) {
                NotifyCollectionChangedEventArgs eArgCollectionChanged = new NotifyCollectionChangedEventArgs(changeAction, value, intIndex);
                _collectionChanged(this, eArgCollectionChanged);
            }
        }
        protected virtual void OnCollectionChanged(NotifyCollectionChangedAction changeAction, TViewModel value, TViewModel oldValue, int intIndex) {
            if (!_holdChange.EventTest())
                return;

            _intChangeCount++;
            // The count still rises, but no event is raised when old and new are the same object,
            // which is what _AddReplace passes after updating a view in place.
            if (object.ReferenceEquals(value, oldValue))
                return;

            //fire the event
            if (_collectionChanged != null) {
                NotifyCollectionChangedEventArgs eArgCollectionChanged = new NotifyCollectionChangedEventArgs(changeAction, value, oldValue, intIndex);
                _collectionChanged(this, eArgCollectionChanged);
            }
        }
        /// <summary>
        /// Used for Move events; the new index comes before the old one, both here and in the event
        /// args constructor.
        /// </summary>
        protected virtual void OnCollectionChanged(NotifyCollectionChangedAction changeAction, TViewModel value, int intIndex, int oldIndex) {
            if (!_holdChange.EventTest())
                return;

            _intChangeCount++;

            //fire the event
            if (_collectionChanged != null) {
                NotifyCollectionChangedEventArgs eArgCollectionChanged = new NotifyCollectionChangedEventArgs(changeAction, value, intIndex, oldIndex);
                _collectionChanged(this, eArgCollectionChanged);
            }
        }
        #endregion
        #region Extra Events

        private event ItemModelChangedDelegate<TModel, TViewModel> _evntItemModelChanged;

        /// <summary>
        /// Raised when an existing view gets a new or updated model through _AddReplace; carries
        /// the view and its position.
        /// </summary>
        public event ItemModelChangedDelegate<TModel, TViewModel> ItemModelChanged {
            add { _evntItemModelChanged += value; }
            remove { _evntItemModelChanged -= value; }
        }


        protected virtual void OnItemModelChanged(TViewModel viewModel, int intIndex) {
            //not checking hold, as once the item loaded it needs to keep up regardless.

            _intChangeCount++;

            if (_evntItemModelChanged != null) {
                _evntItemModelChanged(this, new ItemModelChangedEventArgs<TModel, TViewModel>(viewModel, intIndex));
            }
        }


        #endregion
        #region Overrides

        /// <summary>
        /// Called by the add, insert and load paths after the view is placed in the list and the
        /// index object.
        /// </summary>
        protected virtual void OnItemAdded(TViewModel tModelView) { }
        /// <summary>
        /// Called before the view leaves the list, so overrides still see it at its position.
        /// </summary>
        protected virtual void OnItemRemoving(TViewModel tModelView) { }
        /// <summary>
        /// Called before the list is emptied, and only when it had items.
        /// </summary>
        protected virtual void OnListClearing() { }

        #endregion


        /// <summary>
        /// Places the view with _FindAddLocation and raises Add; the Count property change is left
        /// to the public callers.
        /// </summary>
        protected int _Add(TViewModel value) {
            int intIndex = _FindAddLocation(value.Model);
            _lstItems.Insert(intIndex, value);
            _indexObject.Add(value.Model, intIndex);
            OnItemAdded(value);

            OnCollectionChanged(NotifyCollectionChangedAction.Add, value, intIndex);

            return intIndex;
        }

        private int _AddReplace(TModel tModel, Action<TModel, TModel> actionUpdate) {
            TViewModel modelView;
            // Matched by the equality comparer, so tModel may be a different instance equal to the
            // stored model.
            int intIndex = _indexObject.GetIndex(tModel);

            if (intIndex != -1) {
                modelView = _lstItems[intIndex];

                int intNewIndex;
                if (_comparerModel == null) {
                    // An unsorted list keeps the view where it is.
                    intNewIndex = intIndex;
                } else {
                    // Searched after the item is taken out of the list, so the search cannot stop
                    // on the item itself. A view without a settable model keeps its old one, so it
                    // is placed by that.
                    _lstItems.RemoveAt(intIndex);
                    _indexObject.Remove(tModel);
                    intNewIndex = _FindLocation(actionUpdate == null && !(modelView is IViewModelItem_Int<TModel>) ? modelView.Model : tModel);
                    // A hit returns the equal model's own index, so the view goes in before it; a
                    // miss is complemented to its insertion point. Unlike _FindAddLocation, this
                    // does not step past equal models.
                    if (intNewIndex < 0)
                        intNewIndex = ~intNewIndex;

                    _lstItems.Insert(intNewIndex, modelView);
                    // Keyed by the new model, which the comparer already found equal to the old
                    // one.
                    _indexObject.Add(tModel, intNewIndex);

                    // A Move is raised only when the position really changed, and it comes before
                    // the Replace below.
                    if (intIndex != intNewIndex)
                        OnCollectionChanged(NotifyCollectionChangedAction.Move, modelView, intNewIndex, intIndex);
                }

                if (actionUpdate != null) {
                    // The update action receives the new model first and the stored model second.
                    actionUpdate(tModel, modelView.Model);
                    OnItemModelChanged(modelView, intNewIndex);
                    OnCollectionChanged(NotifyCollectionChangedAction.Replace, modelView, modelView, intNewIndex);
                } else {
                    // A view without a settable model is left unchanged and raises neither
                    // ItemModelChanged nor Replace.
                    if (modelView as IViewModelItem_Int<TModel> is IViewModelItem_Int<TModel> viewModelInt) {
                        viewModelInt.Model = tModel;
                        OnItemModelChanged(modelView, intNewIndex);
                        OnCollectionChanged(NotifyCollectionChangedAction.Replace, modelView, modelView, intNewIndex);
                    }
                }

                return intNewIndex;
            } else {
                //reinsert update
                intIndex = _FindAddLocation(tModel);

                // Not present: this behaves like Add, with a fresh view from the factory.
                modelView = _funcCreateModelView.Invoke(tModel);
                _lstItems.Insert(intIndex, modelView);
                _indexObject.Add(tModel, intIndex);

                OnItemAdded(modelView);

                OnCollectionChanged(NotifyCollectionChangedAction.Add, modelView, intIndex);

                return intIndex;
            }
        }

        /// <summary>
        /// Places the view at the given position without checking the sort order; Insert calls it
        /// only when unsorted.
        /// </summary>
        protected void _Insert(int intIndex, TViewModel value) {
            _lstItems.Insert(intIndex, value);
            _indexObject.Add(value.Model, intIndex);
            OnItemAdded(value);

            OnCollectionChanged(NotifyCollectionChangedAction.Add, value, intIndex);
        }


        /// <summary>
        /// intIndexTo is the final position after the removal: moving from 0 to 2 in [A,B,C,D]
        /// gives [B,C,A,D].
        /// </summary>
        private bool _Move(int intIndexFrom, int intIndexTo) {
            if (_comparerModel != null) {
                throw new NotSupportedException("Cannot move items in a sorted list.");
            }

            if (intIndexFrom != intIndexTo) {
                TViewModel value = _lstItems[intIndexFrom];

                _lstItems.RemoveAt(intIndexFrom);
                _lstItems.Insert(intIndexTo, value);
                _indexObject.Move(value.Model, intIndexTo);

                OnCollectionChanged(NotifyCollectionChangedAction.Move, value, intIndexTo, intIndexFrom);

                return true;
            } else
                return false;
        }

        /// <summary>
        /// The hook runs before removal, and the Remove event reports the index the view had.
        /// </summary>
        protected void _RemoveAt(int intIndex) {
            TViewModel value = _lstItems[intIndex];
            OnItemRemoving(value);
            _lstItems.RemoveAt(intIndex);
            _indexObject.Remove(value.Model);

            OnCollectionChanged(NotifyCollectionChangedAction.Remove, value, intIndex);
        }

        /// <summary>
        /// Load passes false because it raises its own Reset after refilling.
        /// </summary>
        protected bool _Clear(bool fireEvent) {
            if (_lstItems.Count > 0) {
                OnListClearing();
                _lstItems.Clear();
                // The index object is rebuilt from the now empty list.
                _indexObject.Rebuild();

                if (fireEvent) {
                    OnCollectionChanged(NotifyCollectionChangedAction.Reset);
                }
                return true;
            } else
                return false;
        }

        /// <summary>
        /// Requires a comparer. The lambda ignores its first argument and compares the captured
        /// model with each view's model; a negative result is the complement of the insertion
        /// point.
        /// </summary>
        private int _FindLocation(TModel tModel) {
            return _lstItems.BinarySearch(tModel, (model, item) => _comparerModel.Compare(tModel, item.Model));
        }
        private int _FindAddLocation(TModel tModel) {
            int intIndex;
            if (_comparerModel == null) {
                intIndex = _lstItems.Count;
            } else {
                intIndex = _lstItems.BinarySearch(tModel, (model, item) => _comparerModel.Compare(tModel, item.Model));
                if (intIndex < 0)
                    intIndex = ~intIndex;
                else {
                    // An exact hit steps past every equal model, so the new view goes last among
                    // its equals: for models [1,2,2,3] and a new 2, the result is 3 wherever the
                    // search landed.
                    do { intIndex++; } while (intIndex < _lstItems.Count && 0 == _comparerModel.Compare(_lstItems[intIndex].Model, tModel));
                }
            }
            return intIndex;
        }

        /// <summary>
        /// Lets List.Sort order the views by their models, using the model comparer.
        /// </summary>
        private class ViewModelComparer : IComparer<TViewModel> {
            private readonly IComparer<TModel> _comparerModel;

            public ViewModelComparer(IComparer<TModel> comparerModel) {
                this._comparerModel = comparerModel;
            }

            public int Compare(TViewModel x, TViewModel y) {
                return _comparerModel.Compare(x.Model, y.Model);
            }
        }
    }
}
