/*
 * Keeps an ordered list of models that UI bindings can observe: each change raises an
 * INotifyCollectionChanged event and bumps a change counter, and each change that can alter the
 * size also raises PropertyChanged for Count. A side index (IndexObject) is kept in step with the
 * list. Each mutating helper updates it with Add, Move, Remove or Rebuild right after it touches
 * the list. When SortComparer is set, new items are placed by binary search and positional edits
 * (indexer set, Insert, Move) throw. Without a comparer, new items are appended. Public methods
 * hand off to underscore helpers that do the list, index and event work, then raise Count once per
 * call.
 */
using WelmeLio.Core.Collections.Extras;
using WelmeLio.Core.Collections.IDCollection;
using WelmeLio.Core.Common;
using WelmeLio.Core.Extensions;
using WelmeLio.Core.MVVM.ViewModel.Events;
using WelmeLio.Core.MVVM.ViewModelList.Interface;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace WelmeLio.Core.MVVM.ViewModel
{
    /// <summary>
    /// Also exposed untyped through IBoundItemCollection, whose members cast to and from TModel and
    /// route into the typed members.
    /// </summary>
    public class BoundCollection<TModel> : NotificationObject, INotifyCollectionChanged, IBoundItemCollection, IReadOnlyList<TModel>
    {
        public BoundCollection()
        {
            _lstItems = new List<TModel>();
            // The index is built over _lstItems with an accessor that casts back to List<TModel>
            // and with ReferenceComparer<TModel>.Default as its comparer; IndexOf(item), Remove,
            // FindEntry and AddReplace all look items up through it.
            _indexObject = new IndexObject<TModel>(_lstItems, (list, i) => ((List<TModel>)list)[i], ReferenceComparer<TModel>.Default);
        }

        #region Private Members

        private readonly List<TModel> _lstItems;
        private readonly IndexObject<TModel> _indexObject;
        /// <summary>
        /// Null means unsorted, append-order mode.
        /// </summary>
        private IComparer<TModel> _comparerModel;
        /// <summary>
        /// Incremented by every OnCollectionChanged overload, whether or not anyone is subscribed.
        /// </summary>
        private int _intChangeCount;

        #endregion

        #region Properties

        public int Count => _lstItems.Count;

        public int ChangeCount
        {
            get => _intChangeCount;
            protected set => _intChangeCount = value;
        }

        /// <summary>
        /// Assigning a comparer does not reorder existing items; Sort must be called to apply it.
        /// While it is non-null, the indexer setter, Insert and the Move methods throw
        /// NotSupportedException.
        /// </summary>
        public IComparer<TModel> SortComparer
        {
            get => _comparerModel;
            set => _comparerModel = value;
        }

        #endregion

        #region Indexer

        /// <summary>
        /// The setter casts and goes through the typed indexer, so a value of the wrong type throws
        /// InvalidCastException, and the sorted-list check and Replace event still apply.
        /// </summary>
        object IBoundItemCollection.this[int index]
        {
            get => _lstItems[index];
            set => this[index] = (TModel)value;
        }

        public TModel this[int index]
        {
            get => _lstItems[index];
            set
            {
                // Throws whenever a comparer is set, even if the new value would keep the order.
                if (_comparerModel != null)
                {
                    throw new NotSupportedException("Cannot insert into a sorted list.");
                }

                // The list slot changes, the index lookup is rebuilt and a Replace event is raised.
                var tModelOld = _lstItems[index];
                _lstItems[index] = value;
                _indexObject.Rebuild();
                OnCollectionChanged(NotifyCollectionChangedAction.Replace, value, tModelOld, index);
            }
        }

        #endregion

        #region IEnumerable, IEnumerator

        public IEnumerator<TModel> GetEnumerator()
        {
            return _lstItems.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _lstItems.GetEnumerator();
        }

        #endregion

        #region Functions

        /// <summary>
        /// Returns where the item landed: Count before the add when unsorted, or its sorted slot.
        /// </summary>
        public int Add(TModel item)
        {
            var intLocation = _Add(item);
            RaisePropertyChanged(nameof(Count));
            return intLocation;
        }

        /// <summary>
        /// If the same item is already held, it is moved to its add location and its slot is
        /// rewritten; otherwise it is added as in Add. Unsorted, the add location is Count, so
        /// AddReplace(a) on [a,b,c] gives [b,c,a] and returns 2.
        /// </summary>
        public int AddReplace(TModel tModel)
        {
            var intLocation = _AddReplace(tModel, null);
            RaisePropertyChanged(nameof(Count));
            return intLocation;
        }

        /// <summary>
        /// Each item raises its own Add event, but Count is raised once at the end; an empty
        /// sequence returns false and raises nothing.
        /// </summary>
        public bool AddRange(IEnumerable<TModel> enumItems)
        {
            var intAmount = 0;
            foreach (var t in enumItems)
            {
                _Add(t);
                intAmount++;
            }

            if (intAmount > 0)
            {
                RaisePropertyChanged(nameof(Count));
                return true;
            }

            return false;
        }

        int IBoundItemCollection.Insert(int index, object item)
        {
            // A null or non-TModel item returns -1 without inserting.
            if (item is TModel model)
            {
                return Insert(index, model);
            }

            return -1;
        }

        /// <summary>
        /// Valid indexes are 0..Count as for List.Insert; throws NotSupportedException in a sorted
        /// collection before anything changes.
        /// </summary>
        public int Insert(int intIndex, TModel item)
        {
            _Insert(intIndex, item);
            RaisePropertyChanged(nameof(Count));
            return intIndex;
        }

        public bool Remove(TModel tModel)
        {
            // GetIndex gives -1 when the item is not held, and then nothing is raised.
            var intIndex = _indexObject.GetIndex(tModel);
            if (intIndex != -1)
            {
                _RemoveAt(intIndex);
                RaisePropertyChanged(nameof(Count));
                return true;
            }

            return false;
        }

        public void RemoveAt(int index)
        {
            _RemoveAt(index);
            RaisePropertyChanged(nameof(Count));
        }

        public bool RemoveAll(Predicate<TModel> predCondition)
        {
            var intRemoves = 0;
            var intI = 0;
            // The index advances only when the item stays, because a removal shifts the next item
            // into the current slot; each removal raises its own Remove event.
            while (intI < _lstItems.Count)
            {
                if (predCondition(_lstItems[intI]))
                {
                    _RemoveAt(intI);
                    intRemoves++;
                }
                else
                {
                    intI++;
                }
            }

            if (intRemoves > 0)
            {
                RaisePropertyChanged(nameof(Count));
                return true;
            }

            return false;
        }

        /// <summary>
        /// intIndexTo is the item's final position after it is taken out: MoveTo(0,2) on [a,b,c]
        /// gives [b,c,a].
        /// </summary>
        public bool MoveTo(int intIndexFrom, int intIndexTo)
        {
            return _Move(intIndexFrom, intIndexTo);
        }

        /// <summary>
        /// intAmount is a relative offset, so MoveItem(2,-1) moves the item at index 2 to index 1.
        /// </summary>
        public bool MoveItem(int intIndexFrom, int intAmount)
        {
            return _Move(intIndexFrom, intIndexFrom + intAmount);
        }

        public bool Clear()
        {
            // On an empty list _Clear returns false, so no Reset and no Count notification are
            // raised.
            var retVal = _Clear(true);
            if (retVal)
            {
                RaisePropertyChanged(nameof(Count));
            }

            return retVal;
        }

        public TModel Find(Predicate<TModel> predCondition)
        {
            return _lstItems.Find(predCondition);
        }

        public TModel FindEntry(TModel item)
        {
            // Returns the stored entry found through the index lookup, or default when it is
            // absent.
            var intIndex = _indexObject.GetIndex(item);
            return intIndex != -1 ? _lstItems[intIndex] : default;
        }

        object IBoundItemCollection.ItemAt(int index)
        {
            return _lstItems[index];
        }

        public int IndexOf(TModel item)
        {
            return _indexObject.GetIndex(item);
        }

        public int IndexOf(Predicate<TModel> predCondition)
        {
            // Linear scan that returns the first match or -1, unlike IndexOf(item), which asks the
            // index lookup.
            return _lstItems.FindIndex(predCondition);
        }

        /// <summary>
        /// Reorders in place, rebuilds the index lookup and raises a Reset event.
        /// </summary>
        public void Sort()
        {
            // Without a comparer this is a no-op and raises no event.
            if (_comparerModel == null)
            {
                return;
            }

            _lstItems.Sort(_comparerModel);
            _indexObject.Rebuild();
            OnCollectionChanged(NotifyCollectionChangedAction.Reset);
        }

        void IBoundItemCollection.Load(IEnumerable sender)
        {
            // A null sequence is ignored; Cast<TModel> throws InvalidCastException during the load
            // when an element is not a TModel.
            if (sender == null)
            {
                return;
            }

            Load(sender.Cast<TModel>());
        }

        /// <summary>
        /// Replaces the whole contents and raises one Reset instead of one event per item.
        /// </summary>
        public bool Load(IEnumerable<TModel> enumItems)
        {
            if (enumItems == null)
            {
                return false;
            }

            var intI = 0;
            // The clear is silent so the single Reset below covers both the removal and the
            // additions. A non-empty list counts toward intI, so loading an empty sequence into it
            // still raises Reset and returns true.
            var isDirty = _Clear(false);
            if (isDirty)
            {
                intI++;
            }

            foreach (var model in enumItems)
            {
                // Uses the same sorted or append placement as Add and runs the OnItemAdded hook,
                // but raises no per-item collection event.
                var intIndex = _FindAddLocation(model);
                _lstItems.Insert(intIndex, model);
                _indexObject.Add(model, intIndex);

                OnItemAdded(model);
                intI++;
            }

            if (intI > 0)
            {
                OnCollectionChanged(NotifyCollectionChangedAction.Reset);
                RaisePropertyChanged(nameof(Count));
                return true;
            }

            // Reached only when the list was already empty and the sequence yielded nothing.
            return false;
        }

        #endregion

        #region INotifyCollectionChanged

        private event NotifyCollectionChangedEventHandler _collectionChanged;

        /// <summary>
        /// Custom accessors forward to the private backing event that the OnCollectionChanged
        /// overloads raise.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add => _collectionChanged += value;
            remove => _collectionChanged -= value;
        }

        protected virtual void OnCollectionChanged(NotifyCollectionChangedAction changeAction)
        {
            _intChangeCount++;
            if (_collectionChanged != null)
            {
                var argsChanged = new NotifyCollectionChangedEventArgs(changeAction);
                _collectionChanged(this, argsChanged);
            }
        }

        protected virtual void OnCollectionChanged(NotifyCollectionChangedAction changeAction, TModel value, int intIndex)
        {
            _intChangeCount++;
            if (_collectionChanged != null)
            {
                var argsChanged = new NotifyCollectionChangedEventArgs(changeAction, value, intIndex);
                _collectionChanged(this, argsChanged);
            }
        }

        protected virtual void OnCollectionChanged(NotifyCollectionChangedAction changeAction, TModel value, TModel oldValue, int intIndex)
        {
            _intChangeCount++;
            // The count is bumped before this check, so replacing an item with the same reference
            // counts as a change but raises no event.
            if (ReferenceEquals(value, oldValue))
            {
                return;
            }

            if (_collectionChanged != null)
            {
                var argsChanged = new NotifyCollectionChangedEventArgs(changeAction, value, oldValue, intIndex);
                _collectionChanged(this, argsChanged);
            }
        }

        protected virtual void OnCollectionChanged(NotifyCollectionChangedAction changeAction, TModel value, int intIndex, int oldIndex)
        {
            _intChangeCount++;
            if (_collectionChanged != null)
            {
                var argsChanged = new NotifyCollectionChangedEventArgs(changeAction, value, intIndex, oldIndex);
                _collectionChanged(this, argsChanged);
            }
        }

        #endregion

        #region Model Property Changed

        private event ModelPropertyChangedDelegate<TModel> _evntModelPropertyChanged;

        public event ModelPropertyChangedDelegate<TModel> ModelPropertyChanged
        {
            add => _evntModelPropertyChanged += value;
            remove => _evntModelPropertyChanged -= value;
        }

        protected virtual void OnModelPropertyChanged(TModel tModel, string propertyName)
        {
            // Raised with this collection as the sender.
            _evntModelPropertyChanged?.Invoke(this, new ModelPropertyChangedEventArgs<TModel>(tModel, propertyName));
        }

        #endregion

        /// <summary>
        /// Runs after the list and index hold the item but before its Add event; Load calls it too.
        /// </summary>
        protected virtual void OnItemAdded(TModel tModelView)
        {
        }

        /// <summary>
        /// Runs while the item is still in the list and the index.
        /// </summary>
        protected virtual void OnItemRemoving(TModel tModelView)
        {
        }

        /// <summary>
        /// Runs only for a non-empty list, before it is emptied; cleared items get no
        /// OnItemRemoving call.
        /// </summary>
        protected virtual void OnListClearing()
        {
        }

        #region Internal Helper

        /// <summary>
        /// Raises the Add event but not Count, which callers raise once.
        /// </summary>
        protected int _Add(TModel value)
        {
            var intLocation = _FindAddLocation(value);

            _lstItems.Insert(intLocation, value);
            _indexObject.Add(value, intLocation);

            OnItemAdded(value);

            OnCollectionChanged(NotifyCollectionChangedAction.Add, value, intLocation);
            return intLocation;
        }

        private int _AddReplace(TModel tModel, Action<TModel, TModel> actionUpdate)
        {
            // The current index and the target slot are both computed before anything moves; the
            // target is worked out as if the item were new.
            var intIndex = _indexObject.GetIndex(tModel);
            var intAddPosition = _FindAddLocation(tModel);

            if (intIndex != -1)
            {
                if (intIndex != intAddPosition)
                {
                    _lstItems.RemoveAt(intIndex);
                    // A target after the old slot shifts down one when the old slot is removed: an
                    // item at 0 with target 3 is reinserted at 2. Sorted, an item already in order
                    // finds its target just past itself and lands back at its old index.
                    if (intAddPosition > intIndex)
                    {
                        intAddPosition--;
                    }

                    _lstItems.Insert(intAddPosition, tModel);
                    _indexObject.Move(tModel, intAddPosition);
                    OnCollectionChanged(NotifyCollectionChangedAction.Move, tModel, intAddPosition, intIndex);
                }

                // The public AddReplace passes null, so it always takes the else branch.
                if (actionUpdate != null)
                {
                    actionUpdate(_lstItems[intAddPosition], tModel);
                    OnCollectionChanged(NotifyCollectionChangedAction.Replace, tModel, tModel, intAddPosition);
                }
                else
                {
                    // The Replace event gets tModel as both new and old value, so
                    // OnCollectionChanged counts it but raises nothing.
                    _lstItems[intAddPosition] = tModel;
                    OnCollectionChanged(NotifyCollectionChangedAction.Replace, tModel, tModel, intAddPosition);
                }
            }
            else
            {
                // Not held yet, so this is a plain add at the computed slot.
                _lstItems.Insert(intAddPosition, tModel);
                _indexObject.Add(tModel, intAddPosition);
                OnItemAdded(tModel);
                OnCollectionChanged(NotifyCollectionChangedAction.Add, tModel, intAddPosition);
            }

            return intAddPosition;
        }

        protected void _Insert(int intIndex, TModel value)
        {
            // Throws before any list or index change, so a sorted collection is left untouched.
            if (_comparerModel != null)
            {
                throw new NotSupportedException("Cannot insert into a sorted list.");
            }

            _lstItems.Insert(intIndex, value);
            _indexObject.Add(value, intIndex);
            OnItemAdded(value);
            OnCollectionChanged(NotifyCollectionChangedAction.Add, value, intIndex);
        }

        private bool _Move(int intIndexFrom, int intIndexTo)
        {
            if (_comparerModel != null)
            {
                throw new NotSupportedException("Cannot move items in a sorted list.");
            }

            // Equal indexes return false with no event; out-of-range indexes throw from the List
            // calls.
            if (intIndexFrom == intIndexTo)
            {
                return false;
            }

            var tModelMove = _lstItems[intIndexFrom];
            _lstItems.RemoveAt(intIndexFrom);
            _lstItems.Insert(intIndexTo, tModelMove);
            _indexObject.Move(tModelMove, intIndexTo);

            OnCollectionChanged(NotifyCollectionChangedAction.Move, tModelMove, intIndexTo, intIndexFrom);

            return true;
        }

        protected void _RemoveAt(int intIndex)
        {
            // The item is read before removal so the hook, the index removal and the Remove event
            // all get it; the event carries its former index.
            var tModelView = _lstItems[intIndex];

            OnItemRemoving(tModelView);

            _lstItems.RemoveAt(intIndex);
            _indexObject.Remove(tModelView);

            OnCollectionChanged(NotifyCollectionChangedAction.Remove, tModelView, intIndex);
        }

        /// <summary>
        /// A false fireEvent lets Load fold the clear into its own single Reset.
        /// </summary>
        protected bool _Clear(bool fireEvent)
        {
            if (_lstItems.Count > 0)
            {
                OnListClearing();

                _lstItems.Clear();
                // The index is rebuilt from the now-empty list instead of removing entries one at
                // a time.
                _indexObject.Rebuild();

                if (fireEvent)
                {
                    OnCollectionChanged(NotifyCollectionChangedAction.Reset);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Needs a comparer; returns the raw search result without the negative-to-insertion-point
        /// step that _FindAddLocation applies.
        /// </summary>
        private int _FindLocation(TModel tModel)
        {
            if (_comparerModel == null)
            {
                throw new NotSupportedException("Cannot find location in a non sorted list.");
            }

            return _lstItems.BinarySearch(tModel, (model, item) => _comparerModel.Compare(tModel, item));
        }

        private int _FindAddLocation(TModel tModel)
        {
            int intLocation;
            if (_comparerModel == null)
            {
                // Unsorted, a new item always goes at the end.
                intLocation = _lstItems.Count;
            }
            else
            {
                // The lambda ignores its first argument and compares tModel with each probed item.
                // A negative result is the bitwise complement of the insertion point: adding 4 to
                // [1,3,5] gives ~2, so the location is 2.
                intLocation = _lstItems.BinarySearch(tModel, (model, item) => _comparerModel.Compare(tModel, item));
                if (intLocation < 0)
                {
                    intLocation = ~intLocation;
                }
                else
                {
                    // On an exact hit the loop steps past the hit and every equal item after it,
                    // so equal items keep their add order: adding 3 to [1,3,3,5] with a hit at
                    // index 1 ends at 3.
                    do
                    {
                        intLocation++;
                    }
                    while (intLocation < _lstItems.Count && _comparerModel.Compare(_lstItems[intLocation], tModel) == 0);
                }
            }

            return intLocation;
        }

        #endregion
    }
}
