using WelmeLio.Core.Collections.Events;
using WelmeLio.Core.Collections.IDCollection;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Common;
using WelmeLio.Core.Data.Model.Interfaces.StorageList;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace WelmeLio.Core.Data.Model.Structure
{
    /// <summary>
    /// A collection of ListItems that sorts the List when new entries are added based on comparer.
    /// Use this class to provide a collection of list items that are DataBound to the UI.
    /// </summary>
    public class SortedItemCollection<TID, TItem> : NotificationObject, IListCollectionSync<TID, TItem>
        where TID : IEquatable<TID>
        where TItem : class, IListItem<TID>
    {
        #region Variables
        /// <summary>
        /// Kept sorted by _comparerSort at all times; _FindAddLocation relies on this for its
        /// binary search.
        /// </summary>
        private readonly List<TItem> _lstItems;
        private readonly IDIndex<TID, TItem> _riIndex;
        private int _intChangeCount = 0;
        private readonly IComparer<TItem> _comparerSort = null;
        private bool _bLoading = false;
        /// <summary>
        /// <see cref="IObservableCollectionIndexed&lt;T&gt;.CollectionChanged"/>
        /// </summary>
        private event CollectionChangeEventIndexedDelegate<TItem> _evntCollectionChanged;
        #endregion
        /// <summary>
        /// Create a sorted collection
        /// </summary>
        public SortedItemCollection() : this(null)
        {
        }
        /// <summary>
        /// Create a sorted collection with an IComparer used for sorting
        /// </summary>
        /// <param name="comparerSort">The compare method for sorting</param>
        public SortedItemCollection(IComparer<TItem> comparerSort)
        {
            _lstItems = new List<TItem>();
            _riIndex = new IDIndex<TID, TItem>(_lstItems);
            // A null comparer falls back to the default comparer for TItem.
            _comparerSort = comparerSort ?? Comparer<TItem>.Default;
        }

        #region IListCollection
        public int Count
        {
            get { return _lstItems.Count; }
        }
        public TItem this[int intIndex]
        {
            get { return _lstItems[intIndex]; }
        }
        public TItem this[TID id]
        {
            get { return _riIndex[id]; }
        }

        /// <summary>
        /// Internal code may set the count directly, unlike in ListItemCollection.
        /// </summary>
        internal int ChangeCount { get { return _intChangeCount; } set { _intChangeCount = value; } }
        public bool Loading { get { return _bLoading; } }

        public IEnumerator GetEnumerator()
        {
            return _lstItems.GetEnumerator();
        }
        IEnumerator<TItem> IEnumerable<TItem>.GetEnumerator()
        {
            return _lstItems.GetEnumerator();
        }
        #endregion

        #region IListCollectionSync
        /// <summary>
        /// Add an item to the collection in sorted location
        /// </summary>
        /// <param name="item">The item to add</param>
        /// <returns>The index of the added item</returns>
        public int Add(TItem item)
        {
            return _Add(item);
        }
        /// <summary>
        /// Remove an item from the collection
        /// </summary>
        /// <param name="item">The item to remove</param>
        /// <returns>Whether the item was removed</returns>
        public bool Remove(TItem item)
        {
            int index = _riIndex.GetIndex(item);
            if (index != -1)
            {
                _RemoveAt(index);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Remove an item from the collection
        /// </summary>
        /// <param name="id">The item ID to remove</param>
        /// <returns>Whether the item was removed</returns>
        public bool Remove(TID id)
        {
            int index = _riIndex.GetIndexByID(id);
            if (index != -1)
            {
                _RemoveAt(index);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Remove an item from the collection
        /// </summary>
        /// <param name="intIndex">The index to remove</param>
        public void RemoveAt(int intIndex)
        {
            _RemoveAt(intIndex);
        }
        /// <summary>
        /// Remove items based on a HashSet of IDs (very time and memory efficent for large remove sets)
        /// </summary>
        /// <param name="setIDs">The IDs to remove</param>
        /// <returns>Number of items removed</returns>
        public int Remove(HashSet<TID> setIDs)
        {
            if (setIDs == null)
                return 0;

            int intRemoved = 0;
            int intIndex = 0;
            while (intIndex < _lstItems.Count)
            {
                TItem tItem = _lstItems[intIndex];
                if (setIDs.Contains(tItem.ID))
                {
                    _RemoveAt(intIndex);
                    intRemoved++;
                }
                else
                {
                    intIndex++;
                }
            }
            return intRemoved;
        }
        /// <summary>
        /// Remove items not based on a HashSet of IDs (very time and memory efficent for large remove sets)
        /// </summary>
        /// <param name="setIDs">The IDs not to remove</param>
        /// <returns>Number of items removed</returns>
        public int RemoveNot(HashSet<TID> setIDs)
        {
            if (setIDs == null)
                return 0;

            int intRemoved = 0;
            int intIndex = 0;
            while (intIndex < _lstItems.Count)
            {
                TItem tItem = _lstItems[intIndex];
                if (setIDs.Contains(tItem.ID))
                {
                    intIndex++;
                }
                else
                {
                    _RemoveAt(intIndex);
                    intRemoved++;
                }
            }
            return intRemoved;
        }
        /// <summary>
        /// Clear the contents of the collection
        /// </summary>
        /// <returns>If collection was changed</returns>
        public bool Clear()
        {
            return _Clear();
        }
        #endregion
        #region Functions
        /// <summary>
        /// Find the index of the item
        /// </summary>
        /// <param name="item">The item to check for</param>
        /// <returns>Index of item or -1 if not found</returns>
        public int IndexOf(TItem item)
        {
            return _riIndex.GetIndex(item);
        }
        /// <summary>
        /// See if the collection contains the ID
        /// </summary>
        /// <param name="id">The ID to check for</param>
        /// <returns>Index of item or -1 if not found</returns>
        public int IndexOf(TID id)
        {
            return _riIndex.GetIndexByID(id);
        }
        /// <summary>
        /// Find the index of an item via predicate
        /// </summary>
        /// <param name="predFind">The predicate to check for</param>
        /// <returns>Index of item or -1 if not found</returns>
        public int IndexOf(Predicate<TItem> predFind)
        {
            for (int x = 0; x < _lstItems.Count; x++)
                if (predFind(_lstItems[x]))
                    return x;

            return -1;
        }
        /// <summary>
        /// See if the collection contains the item
        /// </summary>
        /// <param name="item">The item to check for</param>
        /// <returns>If item is in collection</returns>
        public bool Contains(TItem item)
        {
            return _riIndex.Contains(item);
        }
        /// <summary>
        /// See if the collection contains the ID
        /// </summary>
        /// <param name="id">The ID to check for</param>
        /// <returns>If ID is in collection</returns>
        public bool Contains(TID id)
        {
            return _riIndex.ContainsID(id);
        }
        /// <summary>
        /// Find an Item by ID. If TItem is a reference type it returns a reference to the item (Item can be cast to TItem to change the referenced item)
        /// </summary>
        /// <param name="id">The ID to find</param>
        /// <returns>Returns the Item, null if not found</returns>
        public TItem Find(TID id)
        {
            return _riIndex[id];
        }
        /// <summary>
        /// Find an Item by Predicate. If TItem is a reference type it returns a reference to the item (Item can be cast to TItem to change the referenced item)
        /// </summary>
        /// <param name="predFind">The Predicate to check for</param>
        /// <returns>Returns the Item, null if not found</returns>
        public TItem Find(Predicate<TItem> predFind)
        {
            return _lstItems.Find(predFind);
        }
        /// <summary>
        /// Get all IDs for references to all items in the collection. Loop through to get Items {Name:MyData[id]}
        /// </summary>
        /// <returns>All IDs in the collection</returns>
        public IEnumerable<TID> AllIDs()
        {
            return _lstItems.Select(o => o.ID);
        }
        /// <summary>
        /// Load a set of items into the collection
        /// </summary>
        /// <param name="enumItems">An IEnumerable to iterate through adding the items</param>
        /// <returns>If items were added or a filled collection was emptied</returns>
        public bool Load(IEnumerable<TItem> enumItems)
        {
            int intCount = 0;
            int intOldCount = _lstItems.Count;
            try
            {
                _bLoading = true;

                OnCollectionChanged(CollectionChangeAction.BeginUpdate, -1);
                foreach (TItem item in _lstItems)
                {
                    item.PropertyChanged -= ItemPropertyChanged;
                }
                _lstItems.Clear();
                _riIndex.Rebuild();
                foreach (TItem item in enumItems)
                {
                    // Each item goes to its sorted place, so the input need not be sorted. Equal
                    // items keep input order because each is placed after its equals.
                    int intIndex = _FindAddLocation(item, out bool bDuplicate);
                    _lstItems.Insert(intIndex, item);
                    // Unlike _Add, no duplicate-ID check or OnEntryEdited runs during a load.
                    _riIndex.Add(item, intIndex);
                    item.PropertyChanged += ItemPropertyChanged;
                    intCount++;
                }
                OnCollectionChanged(CollectionChangeAction.EndUpdate, -1);

            }
            finally
            {
                _bLoading = false;
            }
            if (intCount > 0 || intOldCount > 0)
            {
                _intChangeCount++;
                // Count is reported only when the load changed something, either by loading items
                // or by emptying a filled collection.
                RaisePropertyChanged(nameof(Count));
                return true;
            }

            return false;
        }
        /// <summary>
        /// Update the Load to handle new and existing entries
        /// </summary>
        /// <param name="enumItems">The new items to load</param>
        /// <param name="actionUpdate">Update Existing items method</param>
        /// <returns>If collection changed</returns>
        public bool Update(IEnumerable<TItem> enumItems, Action<TItem, TItem> actionUpdate)
        {
            int intCount = 0;
            int index;
            try
            {
                // We won't be calling PropertyChange messages from individual change events since we're using updates
                _bLoading = true; // So all property updates don't notify
                foreach (TItem updateItem in enumItems)
                {
                    index = _riIndex.GetIndex(updateItem);
                    if (index != -1)
                    {
                        // Updating an existing item does not move it, even when a sorting key
                        // changes; ItemPropertyChanged, which would move it, is silenced while
                        // _bLoading is set.
                        actionUpdate(updateItem, _lstItems[index]);
                    }
                    else
                    {
                        index = _FindAddLocation(updateItem, out bool duplicate);
                        _lstItems.Insert(index, updateItem);
                        _riIndex.Add(updateItem, index);
                        updateItem.PropertyChanged += ItemPropertyChanged;
                        OnCollectionChanged(CollectionChangeAction.Add, index);
                    }
                    intCount++;
                }
            }
            finally
            {
                _bLoading = false; // back to normal
            }
            if (intCount > 0)
            {
                _intChangeCount++;
                RaisePropertyChanged(nameof(Count));
                return true;
            }

            return false;
        }
        #endregion
        #region Events
        /// <summary>
        /// <see cref="IObservableCollectionIndexed&lt;T&gt;.CollectionChanged"/>
        /// </summary>
        public event CollectionChangeEventIndexedDelegate<TItem> CollectionChanged
        {
            add { _evntCollectionChanged += value; }
            remove { _evntCollectionChanged -= value; }
        }
        /// <summary>
        /// For when the item has changed. The Entry will be preprocessed for updating dependencies using OnEntryEdited
        /// </summary>
        /// <param name="changeAction">Which PropertyChange event (Add, Change, Move, Remove)</param>
        /// <param name="intIndex">The index of the event (after postprocessing for OnEntryEdited)</param>
        protected virtual void OnCollectionChanged(CollectionChangeAction changeAction, int intIndex)
        {
            _intChangeCount++;
            if (_evntCollectionChanged != null)
            {
                CollectionChangeEventIndexedEventArgs<TItem> eArgs = new CollectionChangeEventIndexedEventArgs<TItem>(changeAction, intIndex);
                _evntCollectionChanged(this, eArgs);
            }
        }
        /// <summary>
        /// Call with CollectionChangeAction.Move or CollectionChangeAction.RemovePendingMove to see where pairs start and end for a move operation
        /// </summary>
        /// <param name="changeAction">CollectionChangeAction.Move or CollectionChangeAction.RemovePendingMove</param>
        /// <param name="intIndex">Start of pair</param>
        /// <param name="intOtherIndex">End of pair</param>
        protected virtual void OnCollectionChanged(CollectionChangeAction changeAction, int intIndex, int intOtherIndex)
        {
            _intChangeCount++; // Double changes
            if (_evntCollectionChanged != null)
            {
                CollectionChangeEventIndexedEventArgs<TItem> eArgs = new CollectionChangeEventIndexedEventArgs<TItem>(changeAction, intIndex, intOtherIndex);
                _evntCollectionChanged(this, eArgs);
            }
        }
        #endregion
        #region Implementation
        /// <summary>
        /// Called before the Item within the collection is edited allowing you to make a copy of the item before it's overwritten
        /// </summary>
        /// <param name="item">The item that is going to be edited with values you can use as a reference</param>
        /// <param name="strChangedProperty">The name of the property that changed or String.Empty if an Item has been added</param>
        /// <returns>Whether the collection should send a propertychange message saying the item had been edited and should be re-evaluated</returns>
        protected virtual bool OnEntryEdited(TItem item, string strChangedProperty)
        {
            // Unlike ListItemCollection, the base returns true, so every item edit raises a Change
            // notification.
            return true;
        }

        /// <summary>
        /// Sorted add based on sorter
        /// </summary>
        /// <param name="value"></param>
        protected int _Add(TItem value)
        {
            OnEntryEdited(value, string.Empty);

            if (_riIndex.Contains(value))
            {
                throw new ArgumentException("An Item with id '" + value.ID + "' already exists on the collection", "TItem");
            }

            // The duplicate flag is not used; equal-ranked items are allowed and the new one goes
            // after them.
            int intIndex = _FindAddLocation(value, out bool bDuplicate);
            _lstItems.Insert(intIndex, value);
            _riIndex.Add(value, intIndex);
            _intChangeCount++; // Don't call onEntryEdited, to prevent change notifications for each
            value.PropertyChanged += ItemPropertyChanged;
            OnCollectionChanged(CollectionChangeAction.Add, intIndex);
            // Raised after the list change so bound views read the new count.
            RaisePropertyChanged(nameof(Count));

            return intIndex;
        }
        protected void _RemoveAt(int intIndex)
        {
            TItem tItem = _lstItems[intIndex];
            tItem.PropertyChanged -= ItemPropertyChanged;
            OnCollectionChanged(CollectionChangeAction.RemovePending, intIndex);
            _lstItems.RemoveAt(intIndex);
            _riIndex.Remove(tItem);
            _intChangeCount++; // Don't call onEntryEdited, to prevent change notifications for each
            OnCollectionChanged(CollectionChangeAction.Remove, intIndex);
            RaisePropertyChanged(nameof(Count));
        }
        protected bool _Clear()
        {
            if (_lstItems.Count > 0)
            {
                OnCollectionChanged(CollectionChangeAction.BeginUpdate, -1);
                foreach (TItem item in _lstItems)
                    item.PropertyChanged -= ItemPropertyChanged;
                _lstItems.Clear();
                _riIndex.Rebuild();
                _intChangeCount++;
                OnCollectionChanged(CollectionChangeAction.EndUpdate, -1);
                RaisePropertyChanged(nameof(Count));
                return true;
            }
            return false;
        }
        private void ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Not gated by _bLoading, so edits made during Load or Update can still re-sort the
            // item and raise notifications.
            TItem tItem = (TItem)sender;

            int intIndex = -1;
            int intNewIndex = -1;
            // With zero items intNewIndex stays -1, so no Change notification is sent; with one
            // item no move can happen and the edit is reported in place.
            if (_lstItems.Count > 0)
            {
                intIndex = _riIndex.GetIndex(tItem);
                // Check if new position is higher
                bool bItemOutOfSort = false;
                if (intIndex > 0)
                {
                    // Only the two neighbours are checked, which is enough because the rest of the
                    // list is still sorted.
                    if (_comparerSort.Compare(_lstItems[intIndex - 1], tItem) > 0)
                        bItemOutOfSort = true;
                }
                // Check if new position is lower
                if (!bItemOutOfSort && intIndex < _lstItems.Count - 1)
                {
                    if (_comparerSort.Compare(_lstItems[intIndex + 1], tItem) < 0)
                        bItemOutOfSort = true;
                }
                // It's moved, need to save it to get the Collection's location.
                if (bItemOutOfSort)
                {
                    // The pending remove has occured because the original position has invalid ordering
                    OnCollectionChanged(CollectionChangeAction.RemovePendingMove, intIndex);
                    // The item is removed before its new place is searched, so the binary search
                    // runs on a list that is sorted again.
                    _lstItems.RemoveAt(intIndex);
                    // Re-insert the item into it's new position
                    intNewIndex = _FindAddLocation(tItem, out bool bDuplicate);
                    _lstItems.Insert(intNewIndex, tItem);
                    _riIndex.Move(tItem, intNewIndex);
                    // Update to add at the right location, passing the original location as the other index
                    OnCollectionChanged(CollectionChangeAction.Move, intNewIndex, intIndex);
                    // Adds a further count on top of the two from the notifications, so one
                    // re-sort raises the count by three.
                    _intChangeCount++;
                    // The Item has been moved
                }
                else
                {
                    // Edit occured in place
                    intNewIndex = intIndex;
                }
            }
            // Runs after any move so the Change notification points at the item's current index.
            if (OnEntryEdited(tItem, e.PropertyName) && intNewIndex != -1)
            {
                OnCollectionChanged(CollectionChangeAction.Change, intNewIndex);
            }
        }
        /// <summary>
        /// Get's the proper to place the entry based on the comparer
        /// </summary>
        /// <param name="tItem">Item to add, used for getting the index based on the comparer</param>
        /// <param name="dDuplicate">True if there were entries that are the same</param>
        /// <returns>The index to give for the add, the collection is not edited in method</returns>
        private int _FindAddLocation(TItem tItem, out bool dDuplicate)
        {
            // BinarySearch needs the list sorted by the same comparer; a miss returns the bitwise
            // complement of the insert point. For example, -3 means index 2.
            int intIndex = _lstItems.BinarySearch(tItem, _comparerSort);
            if (intIndex < 0)
            {
                dDuplicate = false;
                intIndex = ~intIndex;
            }
            else
            {
                dDuplicate = true;
                // Find first entry past entries that are the same
                do
                {
                    // A hit can land on any of several equal items, so the walk goes past all of
                    // them and the new item lands after the last equal one. For example, with
                    // equals at 2..4 and a hit at 3, the result is 5.
                    intIndex++;
                }
                while (intIndex < _lstItems.Count && _comparerSort.Compare(_lstItems[intIndex], tItem) == 0);
            }
            return intIndex;
        }
        #endregion
    }
}
