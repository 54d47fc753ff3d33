using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using WelmeLio.Core.Collections.Events;
using CollectionChangeAction = WelmeLio.Core.Collections.Constant.CollectionChangeAction;
using WelmeLio.Core.Collections.Interfaces;

namespace WelmeLio.Core.Collections
{
    /// <summary>
    /// Default implementation of a sorted observable collection, that implements INotifyPropertyChanged interface.
    /// </summary>
    /// <typeparam name="T">Item type</typeparam>
    public class SyncableSortedNotify<T>: ISyncableCollectionSorted<T> where T : INotifyPropertyChanged
    {
        /// <summary>
        /// Items are kept in ascending order of _comparerIndex, and BinarySearch in the queries
        /// relies on that. New items go after existing equal ones, so equal items keep their
        /// insertion order.
        /// </summary>
        private readonly List<T> _listItems;
        private int _intChangeCount;
        private readonly IComparer<T> _comparerIndex;

        /// <summary>
        /// This collections' 'CollectionChanged' event.
        /// </summary>
        private event CollectionChangeEventIndexedDelegate<T> _evntCollectionChanged;

        /// <summary>
        /// Constructor. Initializes default index comparer.
        /// </summary>
        public SyncableSortedNotify()
            : this(Comparer<T>.Default)
        {
        }

        /// <summary>
        /// Constructor. Initializes index comparer to one defined.
        /// </summary>
        public SyncableSortedNotify(IComparer<T> comparerIndex)
        {
            // A null comparer falls back to Comparer<T>.Default, which needs T to be comparable
            // when a comparison runs.
            _comparerIndex = comparerIndex ?? Comparer<T>.Default;
            _listItems = new List<T>();
        }

        #region IInterfaceCollection<T> Implementation
        /// <summary>
        /// Current item count.
        /// </summary>
        public int Count { get { return _listItems.Count; } }

        /// <summary>
        /// Collection change count. Useful in loops, not by events. Compare the current value with the value from the previous loop.
        /// </summary>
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
        public int  Add(T tItem)
        {
            bool dDuplicate;
            // The duplicate flag is not read. Equal items are accepted and placed after the ones
            // already present.
            int intIndexInsert = _FindAddLocation(tItem, out dDuplicate);

            tItem.PropertyChanged += Item_PropertyChanged;
            _listItems.Insert(intIndexInsert, tItem);
            OnCollectionChanged(CollectionChangeAction.Added, intIndexInsert);
            return intIndexInsert;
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
            // This lookup uses Equals, not the comparer, so a different instance that only sorts
            // equal is not removed.
            int intIndex = _listItems.IndexOf(tItem);
            if (intIndex != -1)
            {
                RemoveAt(intIndex);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Remove item from collection at given index.
        /// Unsubscribes from Item_PropertyChanged event, derived from item.
        /// </summary>
        /// <param name="intIndex"></param>
        public void RemoveAt(int intIndex)
        {
            T tItem = _listItems[intIndex];
            OnCollectionChanged(CollectionChangeAction.Removing, intIndex);
            tItem.PropertyChanged -= Item_PropertyChanged;
            _listItems.RemoveAt(intIndex);
            OnCollectionChanged(CollectionChangeAction.Removed, intIndex);
        }
        #endregion Remove
        #region Clear

        /// <summary>
        /// Clear collection.
        /// </summary>
        public void Clear()
        {
            // Reseting and Reset are raised even when the list is already empty.
            OnCollectionChanged(CollectionChangeAction.Reseting, -1);
            for (int intIndex = 0; intIndex < _listItems.Count; intIndex++)
            {
                T tItem = _listItems[intIndex];
                tItem.PropertyChanged -= Item_PropertyChanged;
            }
            _listItems.Clear();
            OnCollectionChanged(CollectionChangeAction.Reset, -1);
        }

        #endregion Clear
        #region Query

        /// <summary>
        /// Gets the index in collection, of the supplied item.
        /// The index comparer is used to determine what is 'in' the supplied item.
        /// -1 means no found item has occured.
        /// </summary>
        /// <param name="tItem"></param>
        /// <returns></returns>
        public int IndexOf(T tItem)
        {
            // BinarySearch returns a negative complement when nothing compares equal, and any
            // negative value maps to -1. With several equal items, the index of any one of them
            // may come back, and it need not be tItem itself.
            int intIndex = _FindLocation(tItem);
            return intIndex < 0 ? -1 : intIndex;
        }
        
        /// <summary>
        /// Query if collection contains the supplied item.
        /// The index comparer is used to determine what is 'in' the supplied item.
        /// </summary>
        /// <param name="tItem"></param>
        /// <returns></returns>
        public bool Contains(T tItem)
        {
            return IndexOf(tItem) != -1;
        }
        #endregion Query

        #endregion IInterfaceCollection<T> Implementation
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
         protected virtual void OnCollectionChanged(CollectionChangeAction changeAction, int intIndex)
        {
            // No PropertyChanged for Count is raised here, only the collection event.
            _intChangeCount++;
            _evntCollectionChanged?.Invoke(this, 
                new CollectionChangeEventIndexedEventArgs<T>(changeAction, intIndex));
        }
        
        /// <summary>
        /// Raises CollectionChanged event.
        /// </summary>
        protected virtual void OnCollectionChanged(CollectionChangeAction changeAction, int intIndex, int intIndexOther)
        {
            _intChangeCount++;
            _evntCollectionChanged?.Invoke(this, 
                new CollectionChangeEventIndexedEventArgs<T>(changeAction, intIndex, intIndexOther));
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
        #region INotifyPropertyChanged
        
        /// <summary>
        /// Handle 'PropertyChanged' event. Move if needed. Notify subscribers 'CollectionChanged' occured.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A direct cast is used because T has no class constraint. A sender of another type
            // throws InvalidCastException.
            T tItem = (T)sender;
            
            // With one item or none, intIndex stays 0 and only Changed can be raised.
            int intIndex = 0;
            // Move if needed.
            bool doMove = false;
            if (_listItems.Count > 1)
            {
                // The item is found by Equals rather than BinarySearch, because its changed key
                // may be out of order and the search could miss it.
                intIndex = _listItems.IndexOf(tItem);
                // Only the two neighbours are checked. The rest of the list is sorted, so the item
                // is in place unless a neighbour is now on the wrong side of it.
                if (intIndex > 0 && _comparerIndex.Compare(_listItems[intIndex - 1], tItem) > 0)
                    doMove = true;
                if (!doMove && (intIndex < _listItems.Count - 1) && _comparerIndex.Compare(_listItems[intIndex + 1], tItem) < 0)
                    doMove = true;
            }
            
            if (doMove)
            {
                // Moving carries only the old index, because the new one is known only after
                // reinsertion.
                OnCollectionChanged(CollectionChangeAction.Moving, intIndex);
                _listItems.RemoveAt(intIndex);
                // The search runs with the item already removed, so the result is a valid insert
                // index in the shorter list, after any equal items.
                int intIndexInsert = _FindAddLocation(tItem, out _);
                _listItems.Insert(intIndexInsert, tItem);
                OnCollectionChanged(CollectionChangeAction.Moved, intIndexInsert, intIndex);
                intIndex = intIndexInsert;
                // The change count grows once more here, on top of the Moving, Moved and Changed
                // notifications.
                _intChangeCount++;
                if (FilterChangedEvent(tItem, e.PropertyName))
                    OnCollectionChanged(CollectionChangeAction.Changed, intIndex);
            }
            else if (FilterChangedEvent(tItem, e.PropertyName))
                OnCollectionChanged(CollectionChangeAction.Changed, intIndex);
        }

        #endregion INotifyPropertyChanged Implementation
        #region Conveniences

		/// <summary>
		/// Finds the item in the list and returns the index.  Faster than IndexOf.  A negative value indicates no found item has occured.   
		/// </summary>
		/// <param name="tItem"></param>
		/// <returns></returns>
        private int _FindLocation(T tItem)
        {
            return _listItems.BinarySearch(tItem, _comparerIndex);
        }

        private int _FindAddLocation(T tItem, out bool dDuplicate)
        {
            // Example: adding 4 to [1,3,5] gives -3 from BinarySearch, and ~(-3) is 2, so 4 goes
            // before 5. Adding 3 to [1,3,3,5] may land on either 3, and the loop walks past all
            // equal items to index 3.
            int result = _listItems.BinarySearch(tItem, _comparerIndex);
            if (result < 0)
            {
                dDuplicate = false;
                result = ~result;
            }
            else
            {
                dDuplicate = true;
                while (result < _listItems.Count && _comparerIndex.Compare(_listItems[result], tItem) == 0)
                    result++;
            }

            return result;
        }
        #endregion Conveniences
    }
}
