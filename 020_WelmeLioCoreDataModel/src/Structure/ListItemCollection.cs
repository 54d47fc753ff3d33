using WelmeLio.Core.Collections;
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
    /// A collection of ListItems that keeps the order in which entries are added or placed.
    /// Use this class to provide a collection of list items that are databound to a UI.
    /// Provides IDCollectionIndex to quickly find items without using a loop of every item
    /// </summary>
    public class ListItemCollection<TID, TItem> : ISyncableCollectionIndexed<TItem>, IListCollectionSync<TID, TItem>
        where TID : IEquatable<TID>
        where TItem : class, IListItem<TID>
    {
        /// <summary>
        /// Items are kept in the order they were added or placed; _riIndex has to hold the same
        /// item-to-index mapping as this list after every change, or lookups by ID return the wrong
        /// entry.
        /// </summary>
        private readonly List<TItem> _lstItems;
        /// <summary>
        /// The index is built over _lstItems itself, so every list change below is followed by the
        /// matching Add, Remove, Move or Rebuild on the index.
        /// </summary>
        private readonly IDIndex<TID, TItem> _riIndex;
        /// <summary>
        /// Counts changes of any kind; it increases on every notification and on each structural
        /// change, so one Add raises it by two.
        /// </summary>
        private int _intChangeCount = 0;
        /// <summary>
        /// While set, ItemPropertyChanged ignores item edits so that bulk Load and Update do not
        /// send one change per property.
        /// </summary>
        private bool _bLoading = false;
        /// <summary>
        /// <see cref="IObservableCollectionIndexed&lt;T&gt;.CollectionChanged"/>
        /// </summary>
        private event CollectionChangeEventIndexedDelegate<TItem> _evntCollectionChanged;

        /// <summary>
        /// Create a collection
        /// </summary>
        public ListItemCollection()
        {
            _lstItems = new List<TItem>();
            _riIndex = new IDIndex<TID, TItem>(_lstItems);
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

        internal int ChangeCount { get { return _intChangeCount; } }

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
        /// Add an item to the collection
        /// </summary>
        /// <param name="item">The item to add</param>
        /// <returns>The index of the added item</returns>
        public int Add(TItem item)
        {
            return _Add(item);
        }
        /// <summary>
        /// Insert an item at the index. OUT OF ORDER WAREHOUSE! DO NOT USE EXCEPT TO CREATE AN EXACT IN MEMORY COPY
        /// </summary>
        /// <param name="intIndex">The index to add at</param>
        /// <param name="item">The item to add</param>
        public void Insert(int intIndex, TItem item)
        {  
            _Insert(intIndex, item);
        }

        /// <summary>
        /// Remove an item from the collection
        /// </summary>
        /// <param name="item">The item to remove</param>
        /// <returns>Whether the item was removed</returns>
        public bool Remove(TItem item)
        {
            // A lookup through the index, not a scan, so a removal costs the removal itself plus
            // the notifications.
            int index = _riIndex.GetIndex(item);
            if (index != -1)
            {
                _RemoveAt(index);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Remove a set of items
        /// </summary>
        /// <param name="enumItems">The items to remove</param>
        public void Remove(IEnumerable<TItem> enumItems)
        {
            // Items not in the collection are skipped without error; a repeated item is removed
            // once, then its second lookup returns -1.
            foreach (TItem item in enumItems)
            {
                int index = _riIndex.GetIndex(item);
                if (index != -1)
                {
                    _RemoveAt(index);
                }
            }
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
            // The index only advances when nothing was removed, because a removal shifts the next
            // item into the current slot. For example, removing IDs {2,3} from [1,2,3,4] checks
            // slot 1 twice and leaves [1,4].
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
            // Same walk as Remove(HashSet) with the test inverted; an empty set removes every
            // item, one notification pair at a time.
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
        /// Move an item to a new position
        /// </summary>
        /// <param name="item">The item to move</param>
        /// <param name="nNewPos">The new index the item should be at</param>
        /// <returns>Whether the item was moved</returns>
        public bool MoveTo(TItem item, int nNewPos)
        {
            // The new position is checked against the current count, so it must be a valid index
            // of an existing slot; moving to the last position is allowed, one past it is not.
            int nPos = _riIndex.GetIndex(item);
            // We can't find the item, or it's trying to move out of range
            if (nPos == -1 || nNewPos < 0 || nNewPos >= _lstItems.Count) 
                return false;

            // RemovePendingMove is raised before the list changes so listeners can still read the
            // item at its old index; Move is raised afterwards with the new index first and the
            // old one second.
            OnCollectionChanged(CollectionChangeAction.RemovePendingMove, nPos, nNewPos);
            _lstItems.RemoveAt(nPos);
            _lstItems.Insert(nNewPos, item);
            // The index is told about the move after the list has changed, so both agree when the
            // Move notification goes out.
            _riIndex.Move(item, nNewPos);
            OnCollectionChanged(CollectionChangeAction.Move, nNewPos, nPos);
            
            return true;
        }
        /// <summary>
        /// Move an item by an amount
        /// </summary>
        /// <param name="item">The item to move</param>
        /// <param name="nAmount">The number of positions to move the item by</param>
        /// <returns>Whether the item was moved</returns>
        public bool MoveItem(TItem item, int nAmount)
        {
            int nPos = _riIndex.GetIndex(item);
            // We can't find the item, or it's trying to move out of range
            if (nPos == -1)
                return false;
            // A negative amount moves the item towards the start. For example, an item at index 4
            // with amount -2 ends at index 2; a move past either end returns false and changes
            // nothing.
            int nNewPos = nPos + nAmount;
            if (nNewPos < 0 || nNewPos >= _lstItems.Count)
                return false;

            OnCollectionChanged(CollectionChangeAction.RemovePendingMove, nPos, nNewPos);
            _lstItems.RemoveAt(nPos);
            _lstItems.Insert(nNewPos, item);
            _riIndex.Move(item, nNewPos);
            OnCollectionChanged(CollectionChangeAction.Move, nNewPos, nPos);

            return true;
        }
        /// <summary>
        /// Clear the contents of the collection
        /// </summary>
        /// <returns>If collection was changed</returns>
        public bool Clear()
        {
            return _Clear();
        }
        /// <summary>
        /// The explicit interface member routes to the same clear as the public method.
        /// </summary>
        bool IListCollectionSync<TID, TItem>.Clear()
        {
            return _Clear();
        }
        /// <summary>
        /// Load a set of items into the collection
        /// </summary>
        /// <param name="enumItems">An IEnumerable to iterate through adding the items</param>
        /// <returns>If new items added</returns>
        public bool Load(IEnumerable<TItem> enumItems)
        {
            int intCount = 0;
            try
            {
                // Set inside the try so the finally resets it even when the source enumeration or
                // a handler throws.
                _bLoading = true;

                OnCollectionChanged(CollectionChangeAction.BeginUpdate, -1);
                // Existing items are unhooked before the list is emptied so removed items no
                // longer raise edits here. They are counted too, so loading an empty source into a
                // filled collection still returns true.
                foreach(TItem item in _lstItems)
                {
                    item.PropertyChanged -= ItemPropertyChanged;
                    intCount++;
                }
                _lstItems.Clear();
                // Rebuild runs after Clear so the index holds nothing before the new items are
                // added one by one.
                _riIndex.Rebuild();
                foreach (TItem item in enumItems)
                {
                    _lstItems.Add(item);
                    // Load adds without the duplicate-ID check or the OnEntryEdited call that _Add
                    // makes, and it raises only the BeginUpdate/EndUpdate pair.
                    _riIndex.Add(item, _lstItems.Count - 1);
                    item.PropertyChanged += ItemPropertyChanged; 
                    intCount++;
                }
                OnCollectionChanged(CollectionChangeAction.EndUpdate, -1);

            }
            finally
            {
                _bLoading = false;
            }
            if(intCount > 0)
            {
                _intChangeCount++;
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
                // An item is matched by the index's item lookup. A match is passed to actionUpdate
                // as the new item first and the stored item second; anything else is appended at
                // the end.
                foreach (TItem updateItem in enumItems)
                {
                    index = _riIndex.GetIndex(updateItem);
                    if (index != -1)
                    {
                        // The stored item stays in place, so the order is unchanged by an update.
                        actionUpdate(updateItem, _lstItems[index]);
                    }
                    else
                    {
                        index = _lstItems.Count;
                        _lstItems.Add(updateItem);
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
            // The count includes matched items as well as new ones, so any non-empty input returns
            // true even when nothing changed.
            if (intCount > 0)
            {
                _intChangeCount++;
                return true;
            }

            return false;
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
            // A linear scan in list order, so the first match wins; use the ID overloads when
            // speed matters.
            for(int x = 0; x < _lstItems.Count; x++)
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
            // Runs before the handlers, so a handler reading ChangeCount already sees the new
            // value.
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
            // A two-index notification counts as one change here; MoveTo and MoveItem raise two,
            // so each move adds two.
            _intChangeCount++; // Double changes
            if (_evntCollectionChanged != null)
            {
                CollectionChangeEventIndexedEventArgs<TItem> eArgs = new CollectionChangeEventIndexedEventArgs<TItem>(changeAction, intIndex, intOtherIndex);
                _evntCollectionChanged(this, eArgs);
            }
        }
        #endregion
        /// <summary>
        /// Sorts the list to follow the source collection's order, then rebuilds the index, since a
        /// sort moves every position without telling the index. No change notification is raised.
        /// </summary>
        internal void AlignOrder(IIdenifiableCollection<TID, TItem> idrcSource)
        {
            var cmprCompare = new IDIndexComparer<TID, TItem>(idrcSource);
            _lstItems.Sort(cmprCompare);
            _riIndex.Rebuild();
        }
        #region Implementation
        /// <summary>
        /// Called before the Item within the collection is edited allowing you to make a copy of the item before it's overwritten
        /// </summary>
        /// <param name="item">The item that is going to be edited with values you can use as a reference</param>
        /// <param name="strChangedProperty">The name of the property that changed or String.Empty if an Item has been added</param>
        /// <returns>Whether the collection should send a propertychange message saying the item had been edited and should be re-evaluated</returns>
        protected virtual bool OnEntryEdited(TItem item, string strChangedProperty)
        {
            // The base gives false, so item edits raise no Change notification unless a subclass
            // returns true.
            return false;
        }

        /// <summary>
        /// Add to the end of the collection
        /// </summary>
        /// <param name="value"></param>
        protected int _Add(TItem value)
        {
            // Called before the duplicate check so a subclass can throw on bad content; its return
            // value is ignored here.
            OnEntryEdited(value, string.Empty);

            // Duplicates are judged by the index, and the ArgumentException leaves the list and
            // index untouched.
            if (_riIndex.Contains(value))
            {
                throw new ArgumentException("An Item with id '" + value.ID + "' already exists on the collection", "TItem");
            }

            int intIndex = _lstItems.Count;
            _lstItems.Add(value);
            _riIndex.Add(value, intIndex);
            _intChangeCount++; // Don't call onEntryEdited, to prevent change notifications for each
            value.PropertyChanged += ItemPropertyChanged;
            OnCollectionChanged(CollectionChangeAction.Add, intIndex);

            return intIndex;
        }
        /// <summary>
        /// Add based on specific location, this will not check for out of order item placement! Intended for copying an exact collection
        /// </summary>
        /// <param name="value"></param>
        protected void _Insert(int intIndex, TItem value)
        {
            // Same checks as _Add, but the position is taken as given; an index outside 0..Count
            // throws from List.Insert after the duplicate check.
            OnEntryEdited(value, string.Empty);

            if (_riIndex.Contains(value))
            {
                throw new ArgumentException("An Item with id '" + value.ID + "' already exists on the collection", "TItem");
            }

            _lstItems.Insert(intIndex, value);
            // The index receives the inserted position; any shift of later items is left to
            // IDIndex.Add.
            _riIndex.Add(value, intIndex);
            _intChangeCount++; // Don't call onEntryEdited, to prevent change notifications for each
            value.PropertyChanged += ItemPropertyChanged;
            OnCollectionChanged(CollectionChangeAction.Add, intIndex);
        }
        protected void _RemoveAt(int intIndex)
        {
            // The item is read before removal so it can be unhooked and taken out of the index by
            // reference.
            TItem tItem = _lstItems[intIndex];
            tItem.PropertyChanged -= ItemPropertyChanged;
            // RemovePending goes out while the item is still in the list at intIndex, so listeners
            // can read it; Remove follows once it is gone.
            OnCollectionChanged(CollectionChangeAction.RemovePending, intIndex);
            _lstItems.RemoveAt(intIndex);
            _riIndex.Remove(tItem);
            _intChangeCount++; // Don't call onEntryEdited, to prevent change notifications for each
            OnCollectionChanged(CollectionChangeAction.Remove, intIndex);

        }
        protected bool _Clear()
        {
            // An empty collection returns false and raises no notifications.
            if (_lstItems.Count > 0)
            {
                OnCollectionChanged(CollectionChangeAction.BeginUpdate, -1);
                foreach (TItem item in _lstItems)
                    item.PropertyChanged -= ItemPropertyChanged;
                _lstItems.Clear();
                _riIndex.Rebuild();
                _intChangeCount++;
                OnCollectionChanged(CollectionChangeAction.EndUpdate, -1);
                return true;
            }
            return false;
        }
        private void ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Edits during Load or Update are dropped here, not queued.
            if (_bLoading)
                return;

            TItem tItem = (TItem)sender;
            if (OnEntryEdited(tItem, e.PropertyName))
            {
                // A linear search rather than the index; an item no longer in the list raises
                // nothing.
                int index = _lstItems.IndexOf(tItem);
                if (index != -1)
                {
                    OnCollectionChanged(CollectionChangeAction.Change, index);
                }
            }
        }
        #endregion
    }
}
