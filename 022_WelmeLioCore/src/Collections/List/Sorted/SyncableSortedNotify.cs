using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using WelmeLio.Core.Collections.Constant;
using CollectionChangeAction = WelmeLio.Core.Collections.Constant.CollectionChangeAction;
using WelmeLio.Core.Collections.Events;
using WelmeLio.Core.Collections.Interfaces;

namespace WelmeLio.Core.Collections.List.Sorted
{
    /// <summary>
    /// A syncable collection that is sorted and keeps track of changes to items.
    /// </summary>
    /// <typeparam name="T">Must implement INotifyPropertyChanged</typeparam>
    /// <remarks>
    /// <para>
    /// <b>Syncable</b> - 
    /// means that you Add, Remove, Clear etc without ever having to call Recalc - collection is always in-synce,
    /// </para>
    /// <para>
    /// <b>Observable</b> - 
    /// means that events are fired for any changes in the collection
    /// </para>
    /// <para>
    /// <b>Seemless</b> - 
    /// means that this collection IS the DataBind for any presentation utility you want.  Width, Tables,
    /// iterations, enumerations, thread changing... Changes to the items will cause changes in sorted order
    /// that must be reflected in your binds, but the item state changes are handled seemlessly.
    /// </para>
    /// </remarks>
    public class SyncableSortedNotify<T> : ISyncableCollectionSorted<T>
        where T : INotifyPropertyChanged
    {
        #region ~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~ Vars ~~~~~~~~~~~~~~~~~~~~~

        private event CollectionChangeEventIndexedDelegate<T> _evntCollectionChanged;

        private readonly List<T> _listItems;
        private int _intChangeCount = 0;

        private readonly IComparer<T> _comparerIndex;

        #endregion



        #region ~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~ Contructor ~~~~~~~~~~~~~~~~~~~~~~~~~~

        /// <summary>
        /// Default Constructor, using type T's IComparable.
        /// If type T does not implement IComparable, then it uses
        /// reference values.
        /// </summary>
        public SyncableSortedNotify()
            : this(Comparer<T>.Default)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="comparerIndex">Comparer for index (not equiliness) to controle the binary search</param>
        public SyncableSortedNotify(IComparer<T> comparerIndex)
        {
            _comparerIndex = comparerIndex ?? Comparer<T>.Default;
            _listItems = new List<T>();
        }

        #endregion



        #region ~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~ Properties ~~~~~~~~~~~~~~~~~~~

        /// <summary>
        /// Gets a count of the number of elements
        /// </summary>
        public int Count
        {
            get { return (_listItems.Count); }
        }

        /// <summary>
        /// Gets a value indicating the number of times an item has been
        /// added/removed since the start of the list
        /// </summary>
        public int ChangeCount
        {
            get { return (_intChangeCount); }
        }


        /// <summary>
        /// Gets the element at the specified index
        /// </summary>
        public T this[int intIndex]
        {
            get { return (_listItems[intIndex]); }
        }

        #endregion



        #region ~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~ Public Methods ~~~~~~~~~~~~~~~~~~~~~~

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            return (_listItems.GetEnumerator());
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return (_listItems.GetEnumerator());
        }

        #region ~~~~~~~~~~~~~~~~ Adds ~~~~~~~~~~~~~~~~~~~~~~
        
        /// <summary>
        /// Adds an item sorted into the collection
        /// </summary>
        /// <param name="tItem">Item to add</param>
        /// <returns>Location that was added</returns>
        public int Add(T tItem)
        {
            // Find the place to add it
            bool bDup;
            // The duplicate flag is ignored. An equal-key item goes after the existing ones, which
            // keeps insertion order among ties.
            int intIndex = _FindAddLocation(tItem, out bDup);

            // Add it and track it
            tItem.PropertyChanged += Item_PropertyChanged;
            _listItems.Insert(intIndex, tItem);
            OnCollectionChanged(CollectionChangeAction.Added, intIndex);

            return (intIndex);
        }

        #endregion

        #region ~~~~~~~~~~~~~~~~ Removes ~~~~~~~~~~~~~~~~~~~~~~

        /// <summary>
        /// Removes the element from the list
        /// </summary>
        /// <param name="tItem">Element to remove</param>
        /// <returns>True IF the element was removed, false if not</returns>
        public bool Remove(T tItem)
        {
            // Find the element and remove
            int intIndex = _listItems.IndexOf(tItem);
            if (intIndex != -1)
            {
                RemoveAt(intIndex);
                return (true);
            }

            return (false);
        }


        /// <summary>
        /// Removes the element at the specified index of the list.
        /// </summary>
        /// <param name="intIndex">Index to start from</param>
        /// <exception cref="ArgumentOutOfRangeException">
        /// The <i>intIndex</i> parameter is less than 0, or greater than the number of items.
        ///</exception>
        public void RemoveAt(int intIndex)
        {
            // Get the element to remove
            T tItem = _listItems[intIndex];

            OnCollectionChanged(CollectionChangeAction.Removing, intIndex);

            // Unhooking stops a removed item from moving or raising events in this list later.
            tItem.PropertyChanged -= Item_PropertyChanged;
            _listItems.RemoveAt(intIndex);

            OnCollectionChanged(CollectionChangeAction.Removed, intIndex);
        }


        /// <summary>
        /// Removes all elements from the List.
        /// </summary>
        public void Clear()
        {
            OnCollectionChanged(CollectionChangeAction.Reseting, -1);

            // Unhooks every item before the list is emptied so cleared items no longer drive
            // events here.
            foreach (T tItem in _listItems)
            {
                tItem.PropertyChanged -= Item_PropertyChanged;
            }
            _listItems.Clear();

            OnCollectionChanged(CollectionChangeAction.Reset, -1);
        }
        #endregion

        #region ~~~~~~~~~~~~~~~ Content List ~~~~~~~~~~~~~~~~~~

        /// <summary>
        /// Searches for the specified feature.
        /// </summary>
        /// <param name="tItem">Item to find</param>
        /// <returns>-1 or the index of the item</returns>
        public int IndexOf(T tItem)
        {
            // The binary search uses the comparer, so the run of equal keys is then scanned
            // for the item itself.
            int intResult = _FindLocation(tItem);
            if (intResult < 0)
                return -1;

            while (intResult > 0 && _comparerIndex.Compare(_listItems[intResult - 1], tItem) == 0)
                intResult--;
            for (; intResult < _listItems.Count && _comparerIndex.Compare(_listItems[intResult], tItem) == 0; intResult++)
            {
                if (EqualityComparer<T>.Default.Equals(_listItems[intResult], tItem))
                    return intResult;
            }

            return -1;
        }

        /// <summary>
        /// Determines whether the specified element is in the list.
        /// </summary>
        /// <param name="tItem">Item to find</param>
        /// <returns>True or False</returns>
        public bool Contains(T tItem)
        {
            return (IndexOf(tItem) == -1) ? false : true;
        }


        #endregion

        #endregion



        #region ~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~ Events ~~~~~~~~~~~~~~~~~~~~~~~~~

        /// <summary>Fires after the collection has changed</summary>
        public event CollectionChangeEventIndexedDelegate<T> CollectionChanged
        {
            add { _evntCollectionChanged += value; }
            remove { _evntCollectionChanged -= value; }
        }


        /// <summary>Triggers the CollectionChanged event</summary>
        /// <param name="changeAction">Add Remove Clear Reset change</param>
        /// <param name="intIndex">index where the change happened</param>
        protected virtual void OnCollectionChanged(CollectionChangeAction changeAction, int intIndex)
        {
            _intChangeCount++;
            if (_evntCollectionChanged != null)
            {
                var args = new CollectionChangeEventIndexedEventArgs<T>(changeAction, intIndex);
                _evntCollectionChanged(this, args);
            }
        }


        /// <summary>Triggers the CollectionChanged event</summary>
        /// <param name="changeAction">Add Remove Clear Reset Moving change</param>
        /// <param name="intIndex">index where the change happened</param>
        /// <param name="intIndexOther">index for the other part if doing a Move or Swap</param>
        protected virtual void OnCollectionChanged(CollectionChangeAction changeAction, int intIndex, int intIndexOther)
        {
            _intChangeCount++;
            if (_evntCollectionChanged != null)
            {
                var args = new CollectionChangeEventIndexedEventArgs<T>(changeAction, intIndex, intIndexOther);
                _evntCollectionChanged(this, args);
            }
        }
        #endregion



        #region ~~~~~~~~~~~~~~~~~~~~~~~~~~~~~ Protected Methods ~~~~~~~~~~~~~~~~~~~~~~~

        /// <summary>
        /// Allows a filtered usage of changed events.
        /// </summary>
        /// <param name="tItem">Item being filtered</param>
        /// <param name="strPropertyName">Name of the changed property</param>
        /// <returns>True to send the changed event, else false</returns>
        protected virtual bool FilterChangedEvent(T tItem, string strPropertyName)
        {
            return true;
        }

        /// <summary>
        /// Returns the current change count, and resets it to 0 for counting
        /// for the next round of changes.
        /// </summary>
        /// <returns>The current change count</returns>
        /// <remarks>
        /// <para>Useful when initializing UI collections bound to items in this collection, 
        /// so only events after the UI is initialized are counted.</para>
        /// </remarks>
        protected int ChangeCountReset()
        {
            int intResult = _intChangeCount;
            _intChangeCount = 0;
            return intResult;
        }

        #endregion



        #region ~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~ Private Methods ~~~~~~~~~~~~~~~~~~~~~~~

        /// <summary>
        /// Item has changed.  acts by cloning the changed item to outselves, then
        /// resending it out as a change event.
        /// </summary>
        /// <param name="sender">!</param>
        /// <param name="e">!</param>
        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Find the changed item
            T tItem = (T)sender;

            // See if it needs to be repositioned
            int intLocationOrig = 0;
            bool bNeedMove = false;
            // With fewer than two items no reordering is possible, and the location stays 0.
            if (_listItems.Count > 1)
            {
                // A linear equality search is used because the changed key can break the order the
                // binary search needs.
                intLocationOrig = _listItems.IndexOf(tItem);

                // Check item before
                if (intLocationOrig > 0 && _comparerIndex.Compare(_listItems[intLocationOrig - 1], tItem) > 0)
                {
                    bNeedMove = true;
                }

                // Check item after
                if (!bNeedMove && intLocationOrig < (_listItems.Count - 1) && _comparerIndex.Compare(_listItems[intLocationOrig + 1], tItem) < 0)
                {
                    bNeedMove = true;
                }
            }

            // Check for move sending events if found
            if (bNeedMove)
            {
                // Send the move before event
                OnCollectionChanged(CollectionChangeAction.Moving, intLocationOrig);

                // The item is removed before searching so the binary search sees a sorted list.
                _listItems.RemoveAt(intLocationOrig);
                
                // Find the place to add it
                bool bDup;
                int intIndexNew = _FindAddLocation(tItem, out bDup);

                _listItems.Insert(intIndexNew, tItem);
                // Indices are passed as new then old, and the old one is counted before the
                // removal.
                OnCollectionChanged(CollectionChangeAction.Moved, intIndexNew, intLocationOrig);

                // This extra increment counts the move without raising another event.
                _intChangeCount++;

                // This actual change
                if (FilterChangedEvent(tItem, e.PropertyName))
                    OnCollectionChanged(CollectionChangeAction.Changed, intIndexNew);
            }
            else
            {
                // Change w/o a move
                if (FilterChangedEvent(tItem, e.PropertyName))
                    OnCollectionChanged(CollectionChangeAction.Changed, intLocationOrig);
            }
        }

        /// <summary>
        /// Searches for the location to see if it exists.
        /// </summary>
        /// <param name="tItem">Item to search for</param>
        /// <returns>Location (-1 to indicate does not exist)</returns>
        private int _FindLocation(T tItem)
        {
            return _listItems.BinarySearch(tItem, _comparerIndex);
        }


        /// <summary>
        /// Given an element that should be added in (only when a full add), it finds the 
        /// index that it starts at to update
        /// </summary>
        /// <param name="tItem">Items that should be put in the list</param>
        /// <param name="dDuplicate">out: true if a duplicate (existing items with same index key)</param>
        /// <returns>Locations where they should be in the displaying list</returns>
        private int _FindAddLocation(T tItem, out bool dDuplicate)
        {
            int intIndex = _listItems.BinarySearch(tItem, _comparerIndex);
            if (intIndex < 0)
            {
                // Not found so get the proper index
                dDuplicate = false;
                intIndex = ~intIndex;
            }
            else
            {
                // Found it, so increment until the item does not match or the end
                dDuplicate = true;
                // Steps past the run of equal keys so the item lands after its ties.
                do
                {
                    intIndex++;
                } while (intIndex < _listItems.Count && _comparerIndex.Compare(_listItems[intIndex], tItem) == 0);
            }

            return intIndex;
        }

        #endregion
    }
}
