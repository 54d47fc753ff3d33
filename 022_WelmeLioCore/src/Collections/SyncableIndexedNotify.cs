using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using WelmeLio.Core.Common;
using WelmeLio.Core.Collections.Events;
using CollectionChangeAction = WelmeLio.Core.Collections.Constant.CollectionChangeAction;
using WelmeLio.Core.Collections.Interfaces;

namespace WelmeLio.Core.Collections
{
    /// <summary>
    /// Default implementation of a indexed observable collection that implements INotifyPropertyChanged interface.
    /// </summary>
    /// <typeparam name="T">Item type</typeparam>
    public class SyncableIndexedNotify<T> : NotificationObject, ISyncableCollectionIndexed<T> where T : class, INotifyPropertyChanged
    {
        /// <summary>
        /// Items stay in the order callers give them and change position only through Insert, the
        /// Move methods and removals. Each Add or Insert subscribes the item's PropertyChanged
        /// once, so an instance added twice raises two Changed events for every property change.
        /// </summary>
        private readonly List<T> _listItems;
        /// <summary>
        /// Counts every notification raised, including those with no subscribers. Only
        /// ChangeCountReset sets it back to 0.
        /// </summary>
        private int _intChangeCount;

        /// <summary>
        /// This collections' 'CollectionChanged' event.
        /// </summary>
        private event CollectionChangeEventIndexedDelegate<T> _evntCollectionChanged;

        /// <summary>
        /// Constructor. Initializes structures.
        /// </summary>
        public SyncableIndexedNotify()
        {
            _listItems = new List<T>();
        }

        #region ISyncableCollectionIndexed<T> Implementation

        /// <summary>
        /// Current item count.
        /// </summary>
        [XmlIgnore]
        public int Count { get { return _listItems.Count; } }

        /// <summary>
        /// Collection change count. Useful in loops, not by events. Compare the current value with the value from the previous loop.
        /// </summary>
        [XmlIgnore]
        public int ChangeCount { get { return _intChangeCount; } }
        #region Indexers

        /// <summary>
        /// Indexer. Get item at specified index.
        /// </summary>
        /// <param name="intIndex"></param>
        /// <returns></returns>
        public T this[int intIndex] { get { return _listItems[intIndex]; } }
                #endregion Indexers
        #region Enumerator
        
        /// <summary>
        /// Generic enumerator.
        /// </summary>
        /// <returns></returns>
        public IEnumerator<T> GetEnumerator()
        {
            return _listItems.GetEnumerator();
        }

        /// <summary>
        /// Non generic enumerator.
        /// </summary>
        /// <returns></returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return _listItems.GetEnumerator();
        }

        #endregion Enumerator
        #region Add

        /// <summary>
        /// Add item to collection.
        /// Subscribes to Item_PropertyChanged, deriving item for 'CollectionChanged' event.
        /// </summary>
        /// <param name="tItem"></param>
        /// <returns></returns>
        public int Add(T tItem)
        {
            // A rejected item returns -1 and raises no event.
            if (!OnAddFilter(tItem))
                return -1;

            // The current count is the index the appended item will get, so it is read before the
            // list grows.
            int intIndexNew = _listItems.Count;
            tItem.PropertyChanged += Item_PropertyChanged;
            _listItems.Add(tItem);
            OnCollectionChanged(CollectionChangeAction.Added, intIndexNew);
            return intIndexNew;
        }

        /// <summary>
        /// Insert item into collection at the specified location.
        /// Subscribes to Item_PropertyChanged, deriving item for 'CollectionChanged' event.
        /// </summary>
        /// <param name="intIndex"></param>
        /// <param name="tItem"></param>
        public void Insert(int intIndex, T tItem)
        {
            // A rejected item is skipped and the caller gets no sign of it.
            if (!OnAddFilter(tItem))
                return;

            tItem.PropertyChanged += Item_PropertyChanged;
            _listItems.Insert(intIndex, tItem);
            OnCollectionChanged(CollectionChangeAction.Added, intIndex);
        }

        #endregion Add
        #region Remove

        /// <summary>
        /// Remove item from collection.
        /// Unsubscribes from Item_PropertyChanged event, derived from item.
        /// </summary>
        /// <param name="tItem"></param>
        /// <returns></returns>
        public bool Remove(T tItem)
        {
            // The lookup uses Equals, so only the first equal item is removed and later equal
            // instances stay.
            int intIndex = _listItems.IndexOf(tItem);
            if (intIndex != -1)
            {
                RemoveAt(intIndex);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Remove item(s) from collection according to supplied predicate'.
        /// Unsubscribes from Item_PropertyChanged event, derived from item(s).
        /// </summary>
        /// <param name="funcRemove">Predicate for determining which item(s) to remove.</param>
        /// <returns></returns>
        public int Remove(Func<T, bool> funcRemove)
        {
            int intRemoveCount = 0;
            // The index advances only when an item is kept, because after RemoveAt the next item
            // shifts into the current slot. Example: removing B from [A,B,C] leaves C at index 1,
            // which is checked next.
            for (int intIndex = 0; intIndex < _listItems.Count; )
            {
                T tItem = _listItems[intIndex];
                if (funcRemove(tItem))
                {
                    // Collection changing event. Enables for subscribers to do cleanup operations, beforehand.
                    OnCollectionChanged(CollectionChangeAction.Removing, intIndex);
                    tItem.PropertyChanged -= Item_PropertyChanged;
                    _listItems.RemoveAt(intIndex);
                    // Removed carries the old index, which now holds the following item or equals
                    // Count.
                    OnCollectionChanged(CollectionChangeAction.Removed, intIndex);
                    intRemoveCount++;
                }
                else // Not remove, raise index.
                    intIndex++;
            }

            return intRemoveCount;
        }

        /// <summary>
        /// Remove item from collection at given index.
        /// Unsubscribes from Item_PropertyChanged event, derived from item.
        /// </summary>
        /// <param name="intIndex"></param>
        public void RemoveAt(int intIndex)
        {
            T tItem = _listItems[intIndex];
            // Removing is raised while the item is still at intIndex, so subscribers can read it
            // through the indexer.
            OnCollectionChanged(CollectionChangeAction.Removing, intIndex);
            tItem.PropertyChanged -= Item_PropertyChanged;
            _listItems.RemoveAt(intIndex);
            OnCollectionChanged(CollectionChangeAction.Removed, intIndex);
        }

        #endregion Remove
        #region Move

        /// <summary>
        /// Move item from it's current location to 'intIndexTo'.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="intIndexTo"></param>
        /// <returns></returns>
        public bool MoveTo(T item, int intIndexTo)
        {
            int intIndexFrom = IndexOf(item);
            if (intIndexFrom != -1)
                return MoveTo(intIndexFrom, intIndexTo);

            return false;
        }

        /// <summary>
        /// Move item from 'intIndexFrom' to 'intIndexTo'.
        /// </summary>
        /// <param name="intIndexFrom"></param>
        /// <param name="intIndexTo"></param>
        /// <returns></returns>
        public bool MoveTo(int intIndexFrom, int intIndexTo)
        {
            // Matching indices or an out-of-range target return false with no event. An
            // out-of-range intIndexFrom throws from the list.
            if (intIndexFrom == intIndexTo)
                return false;
            if (intIndexTo < 0 || (intIndexTo >= _listItems.Count)) 
                return false;
            
            T item = _listItems[intIndexFrom];
            OnCollectionChanged(CollectionChangeAction.Moving, intIndexFrom, intIndexTo);
            // Removing and then inserting leaves the item at exactly intIndexTo. Example: moving
            // index 0 to 2 in [A,B,C,D] gives [B,C,A,D]. Checking the target against the full
            // Count is enough, because after the removal Insert accepts any index up to the
            // shorter count.
            _listItems.RemoveAt(intIndexFrom);
            _listItems.Insert(intIndexTo, item);
            // Moved passes the new index first and the old index as the other index, the reverse
            // of Moving.
            OnCollectionChanged(CollectionChangeAction.Moved, intIndexTo, intIndexFrom);
            return true;
        }

        /// <summary>
        /// Move item by the supplied amount of places. 
        /// </summary>
        /// <param name="item"></param>
        /// <param name="intAmount"></param>
        /// <returns></returns>
        public bool MoveItem(T item, int intAmount)
        {
            int intIndexFrom = IndexOf(item);
            if (intIndexFrom != -1)
                return MoveItem(intIndexFrom, intAmount);

            return false;
        }

        /// <summary>
        /// Move item from the supplied offset. 
        /// </summary>
        /// <param name="intIndexFrom"></param>
        /// <param name="intAmount"></param>
        /// <returns></returns>
        public bool MoveItem(int intIndexFrom, int intAmount)
        {
            if (intAmount == 0)
                return false;
            // Example: from 2 by -3 gives -1, which is rejected. From 2 by 1 in a list of four
            // gives 3.
            int intIndexTo = intIndexFrom + intAmount;
            if (intIndexTo < 0 || intIndexTo >= _listItems.Count)
                return false;

            T item = _listItems[intIndexFrom];
            OnCollectionChanged(CollectionChangeAction.Moving, intIndexFrom, intIndexTo);
            _listItems.RemoveAt(intIndexFrom);
            _listItems.Insert(intIndexTo, item);
            OnCollectionChanged(CollectionChangeAction.Moved, intIndexTo, intIndexFrom);
            return true;
        }

        #endregion Move
        #region Clear

        /// <summary>
        /// Clear collection.
        /// </summary>
        public bool Clear()
        {
            // An empty collection returns false and raises neither Reseting nor Reset.
            if (_listItems.Count == 0)
                return false;

			// Reseting is raised while the items are still present, so subscribers can walk them
			// before they go.
			OnCollectionChanged(CollectionChangeAction.Reseting, -1);
            for (int intIndex = 0; intIndex < _listItems.Count; intIndex++)
            {
                T tItem = _listItems[intIndex];
                tItem.PropertyChanged -= Item_PropertyChanged;
            }

            _listItems.Clear();
            OnCollectionChanged(CollectionChangeAction.Reset, -1);
            return true;
        }

        #endregion Clear
        #region Load

        /// <summary>
        /// Clear this collection and load the supplied one in it's place.
        /// </summary>
        /// <param name="enumItems"></param>
        public void Load(IEnumerable<T> enumItems)
        {
            OnCollectionChanged(CollectionChangeAction.Reseting, -1);
            // Old items are unsubscribed before the list is cleared, so no detached item keeps
            // calling this collection's handler.
            for (int intIndex = 0; intIndex < _listItems.Count; intIndex++)
            {
                T tItem = _listItems[intIndex];
                tItem.PropertyChanged -= Item_PropertyChanged;
            }
            _listItems.Clear();            
            // Loaded items are not passed through OnAddFilter and raise no Added events.
            // Subscribers see only Reseting and Reset around the whole swap. An empty enumItems
            // leaves the collection empty.
            foreach (T tItem in enumItems)
            {
                _listItems.Add(tItem);
                tItem.PropertyChanged += Item_PropertyChanged;
            }
            OnCollectionChanged(CollectionChangeAction.Reset, -1);
        }

        #endregion Load
        #region Query

        /// <summary>
        /// Gets the index in collection, of the supplied item.
        /// The .Equals() method is used to determine what is 'in' the supplied item.
        /// -1 means no found item has occured.
        /// </summary>
        /// <param name="tItem"></param>
        /// <returns></returns>
        public int IndexOf(T tItem)
        {
            return _listItems.IndexOf(tItem);
        }
        
        /// <summary>
        /// Gets the index in collection, of the supplied items of interest.
        /// The result of 'funcMatch' is used to determine what is 'in' the supplied item.
        /// -1 means no found item has occured.
        /// </summary>
        /// <param name="funcMatch"></param>
        /// <returns></returns>
        public int IndexOf(Func<T, bool> funcMatch)
        {
            for (int intIndex = 0; intIndex < _listItems.Count; intIndex++)
            {
                T tItem = _listItems[intIndex];
                if (funcMatch(tItem))
                    return intIndex;
            }

            return -1;
        }
        
        /// <summary>
        /// Gets the first item in the collection that statisfies this function.
        /// Returns default if none are found. Null, if you want to get technical
        /// </summary>
        /// <param name="funcMatch"></param>
        /// <returns></returns>
        public T Find(Func<T, bool> funcMatch)
        {
            // Nothing matching gives null, since T is a reference type.
            int intIndex = IndexOf(funcMatch);
            if (intIndex != -1)
                return this[intIndex];

            return default(T);
        }

        /// <summary>
        /// Query if collection contains the supplied item.
        /// The .Equals() method is used to determine what is 'in' the supplied item.
        /// </summary>
        /// <param name="tItem"></param>
        /// <returns></returns>
        public bool Contains(T tItem)
        {
            return _listItems.Contains(tItem);
        }
        
        /// <summary>
        /// Query if collection contains the supplied criteria.
        /// The result of 'funcMatch' is used to determine what is 'in' the supplied item.
        /// </summary>
        /// <param name="funcMatch"></param>
        /// <returns></returns>
        public bool Contains(Func<T, bool> funcMatch)
        {
            return IndexOf(funcMatch) != -1;
        }
        #endregion Query

        #endregion IInterfaceCollection<T> Implementation
        #region State

        /// <summary>
        /// Check if item is okay to insert into collection.
        /// item should not be null.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        protected virtual bool OnAddFilter(T item)
        {
            return true;
        }

        #endregion State
        #region CollectionChanged Event

		/// <summary>
		/// This collections' CollectionChanged event.
		/// Enables classes to subscribe to updates to this collection notifications.
		/// </summary>
        public event CollectionChangeEventIndexedDelegate<T> CollectionChanged
        {
            add => _evntCollectionChanged += value;
            remove => _evntCollectionChanged -= value;
        }

		/// <summary>
		/// Raises CollectionChanged event.
		/// </summary>
		/// <param name="changeAction"></param>
		/// <param name="intIndex"></param>
         protected virtual void OnCollectionChanged(CollectionChangeAction changeAction, int intIndex)
        {
            // Every notification, Changed and Moved included, adds to the change count and raises
            // PropertyChanged for Count, even when the count has not changed.
            _intChangeCount++;
            if (_evntCollectionChanged != null)
            {
                CollectionChangeEventIndexedEventArgs<T> e = new CollectionChangeEventIndexedEventArgs<T>(changeAction, intIndex);
                _evntCollectionChanged(this, e);
            }

            RaisePropertyChanged(nameof(Count));
        }
        
        /// <summary>
        /// Raises CollectionChanged event using the new constructor, supplying 'intOtherIndex'.
        /// </summary>
        /// <param name="changeAction"></param>
        /// <param name="intIndex"></param>
        /// <param name="intOtherIndex"></param>
        protected virtual void OnCollectionChanged(CollectionChangeAction changeAction, int intIndex, int intOtherIndex)
        {
            _intChangeCount++;
            if (_evntCollectionChanged != null)
            {
                CollectionChangeEventIndexedEventArgs<T> e = new CollectionChangeEventIndexedEventArgs<T>(changeAction, intIndex, intOtherIndex);
                _evntCollectionChanged(this, e);
            }
            RaisePropertyChanged(nameof(Count));
        }

        #endregion CollectionChanged Event
        #region Item Changed

        /// <summary>
        /// Additional per-property filter. Specify whether this item's event should be filtered.
        /// </summary>
        /// <returns>If true, a 'Changed' CollectionChanged event is raised for the item.</returns>
        protected virtual bool FilterChangedEvent(T tItem, string strPropertyName) { return true;}

        /// <summary>
        /// Resets change count to 0.
        /// </summary>
        /// <returns>The change count, before it is reset.</returns>
        protected int ChangeCountReset()
        {
            int intResult = _intChangeCount;
            _intChangeCount = 0;
            return intResult;
        }

        #endregion Item Changed
        #region INotifyPropertyChanged Implementation

        /// <summary>
        /// INotifyPropertyChanged.PropertyChanged event handler for the items.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Senders that are not of type T are ignored.
            T tItem = sender as T;
            if ((tItem != null) && FilterChangedEvent(tItem, e.PropertyName))
            {
                // The position is found by Equals, so when the list holds duplicates the first
                // equal item's index is reported.
                int intIndex = _listItems.IndexOf(tItem);
                OnCollectionChanged(CollectionChangeAction.Changed, intIndex);
            }
        }
        #endregion INotifyPropertyChanged Implementation
    }
}
