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
    /// Keeps items ordered by the index comparer and re-sorts an item when its PropertyChanged
    /// fires. Contents are loaded lazily: the list starts marked stale, and the first read runs
    /// RefreshContent and then raises a single Reset.
    /// </summary>
    public abstract class ObservableSortedNotify<T> : IObservableCollectionIndexed<T>
        where T : INotifyPropertyChanged
    {
        #region ~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~ Properties ~~~~~~~~~~~~~~~~~~~~~~

        /// <summary>
        /// Gets a count of the number of elements
        /// </summary>
        public int Count
        {
            get
            {
                // Every read goes through CheckRefresh first, so a pending refresh and its Reset
                // event can be raised from inside a getter.
                CheckRefresh();
                return _listItems.Count;
            }

        }

        /// <summary>
        /// Gets a value indicating the number of times an item has been
        /// added/removed since the start of the list
        /// </summary>
        public int ChangeCount
        {
            get
            {
                CheckRefresh();
                return _intChangeCount;
            }
        }


        /// <summary>
        /// Gets the element at the specified index
        /// </summary>
        public T this[int intIndex]
        {
            get
            {
                CheckRefresh();
                return _listItems[intIndex];
            }
        }

        #endregion


        #region ~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~ Public Methods ~~~~~~~~~~~~~~~~~~~~~~

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            CheckRefresh();
            return _listItems.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            CheckRefresh();
            return _listItems.GetEnumerator();
        }


        /// <summary>
        /// Attempts to refresh the entire collection immediately.  If the refresh 
        /// causes any changes, those changes will be fired off.  
        /// <br/>This method can be an expensive call.
        /// </summary>
        public void Refresh()
        {
            MarkForRefresh();
            CheckRefresh();
        }

        /// <summary>
        /// If the collection is marked for an update, it will be updated.  
        /// This will then give all the events about the add/removes
        /// </summary>
        public void RefreshIfNeeded()
        {
            CheckRefresh();
        }

        #region ~~~~~~~~~~~~~~~ Content List ~~~~~~~~~~~~~~~~~~

        /// <summary>
        /// Searches for the specified feature.
        /// </summary>
        /// <param name="tItem">Item to find</param>
        /// <returns>-1 or the index of the item</returns>
        public int IndexOf(T tItem)
        {
            CheckRefresh();

            // Finds the item with the default equality rather than the comparer, so another item
            // that shares its sort key is never reported in its place.
            int intResult = _listItems.IndexOf(tItem);
            // Any negative result is collapsed to -1 for callers.
            if (intResult < 0)
                return -1;

            return intResult;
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

        #region ~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~ Events ~~~~~~~~~~~~~~~~~~~~~~~~~

        /// <summary>Fires after the collection has changed</summary>
        public event CollectionChangeEventIndexedDelegate<T> CollectionChanged
        {
            add { _evntCollectionChanged += value; }
            remove { _evntCollectionChanged -= value; }
        }


        /// <summary>
        /// Triggers the CollectionChanged event
        /// </summary>
        /// <param name="changeAction">Add Remove Clear Reset change</param>
        /// <param name="intIndex">index where the change happened</param>
        /// <remarks>
        /// <para>During a refresh, it will not fire an event</para>
        /// </remarks>
        protected virtual void OnCollectionChanged(CollectionChangeAction changeAction, int intIndex)
        {
            // Adds and removes made by RefreshContent are neither raised nor counted. Listeners
            // get only the single Reset that CheckRefresh raises afterwards.
            if (_bInRefresh)
                return;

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
            if (_bInRefresh)
                return;

            _intChangeCount++;
            if (_evntCollectionChanged != null)
            {
                var args = new CollectionChangeEventIndexedEventArgs<T>(changeAction, intIndex, intIndexOther);
                _evntCollectionChanged(this, args);
            }
        }

        #endregion



        #region ~~~~~~~~~~~~~~~~~~~~~~~~~~~~~ Protected Methods ~~~~~~~~~~~~~~~~~~~~~~~

        /// <summary>Called to refresh the contents of the list.</summary>
        protected virtual void RefreshContent()
        {
        }

        /// <summary>Call to mark a refresh of the parts so when next accessed it can refresh the list.</summary>
        protected void MarkForRefresh()
        {
            _bRefreshPending = true;
        }

        /// <summary>
        /// True to indicate that the list should be refreshed
        /// </summary>
        protected bool RefreshPending
        {
            get { return _bRefreshPending; }
        }

        #region ~~~~~~~~~~~~~~~~ Adds ~~~~~~~~~~~~~~~~~~~~~~

        /// <summary>
        /// Adds an item sorted into the collection
        /// </summary>
        /// <param name="tItem">Item to add</param>
        /// <returns>Location that was added</returns>
        protected int Add(T tItem)
        {
            // Find the place to add it
            bool bDup;
            // The duplicate flag is ignored, so items with equal keys are allowed. The new item
            // goes after the existing equal run, which keeps insertion order among ties.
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
        protected bool Remove(T tItem)
        {
            // Find the element and remove
            int intIndex = _listItems.IndexOf(tItem);
            // Finds the item with the default equality rather than the comparer, so the exact
            // instance is removed even when several items share a sort key.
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
        protected void RemoveAt(int intIndex)
        {
            // Get the element to remove
            T tItem = _listItems[intIndex];

            // Removing is raised while the item is still at intIndex, so a listener can read it
            // before it goes.
            OnCollectionChanged(CollectionChangeAction.Removing, intIndex);

            // Unhooking here keeps a removed item from moving or raising events in this list
            // later.
            tItem.PropertyChanged -= Item_PropertyChanged;
            _listItems.RemoveAt(intIndex);

            OnCollectionChanged(CollectionChangeAction.Removed, intIndex);
        }


        /// <summary>
        /// Removes all elements from the List.
        /// </summary>
        protected void Clear()
        {
            // Every item is unhooked before the list is emptied; otherwise cleared items would
            // keep their handler and raise events against indices that no longer exist.
            OnCollectionChanged(CollectionChangeAction.Reseting, -1);

            foreach (T tItem in _listItems)
            {
                tItem.PropertyChanged -= Item_PropertyChanged;
            }
            _listItems.Clear();

            OnCollectionChanged(CollectionChangeAction.Reset, -1);
        }
        #endregion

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
        /// Checks if we ned to refresh catch up
        /// </summary>
        private void CheckRefresh()
        {
            if (_bRefreshPending)
            {
                // The flag is cleared before RefreshContent runs. A refresh that throws is
                // therefore not retried, and a read made inside RefreshContent does not recurse.
                _bRefreshPending = false;
                try
                {
                    _bInRefresh = true;
                    RefreshContent();
                }
                finally
                {
                    // The reset in finally makes events fire again even if RefreshContent throws.
                    // In that case the exception propagates and the Reset below is skipped.
                    _bInRefresh = false;
                }

                // Fire off an END refresh
                OnCollectionChanged(CollectionChangeAction.Reset, -1);

            }
        }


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
            // With zero or one item nothing can be out of order, and intLocationOrig stays 0.
            if (_listItems.Count > 1)
            {
                // This is a reference/equality search rather than a binary search, because the
                // item's key has already changed and the list is no longer sorted around it.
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

                // The item must be taken out before searching so the binary search runs over a
                // list that is still sorted.
                _listItems.RemoveAt(intLocationOrig);
                
                // Find the place to add it
                bool bDup;
                int intIndexNew = _FindAddLocation(tItem, out bDup);
                
                _listItems.Insert(intIndexNew, tItem);
                // Moved carries the new index first and the old index second. The old index is
                // counted before the removal.
                OnCollectionChanged(CollectionChangeAction.Moved, intIndexNew, intLocationOrig);

                // The counter gets an extra increment for the move itself, on top of the one
                // inside OnCollectionChanged, even though no extra event is raised.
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
                // The complement of a negative BinarySearch result is the insertion point. For
                // example, -3 becomes 2.
                intIndex = ~intIndex;
            }
            else
            {
                // Found it, so increment until the item does not match or the end
                dDuplicate = true;
                // Moves past every equal-key item so the new one lands at the end of the tie run.
                // For example, with keys [1,2,2,3] and an added 2, a search that hits index 1 or 2
                // ends at 3.
                do
                {
                    intIndex++;
                } while (intIndex < _listItems.Count && _comparerIndex.Compare(_listItems[intIndex], tItem) == 0);
            }

            return intIndex;
        }

        #endregion



        #region ~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~ Vars ~~~~~~~~~~~~~~~~~~~~~

        private event CollectionChangeEventIndexedDelegate<T> _evntCollectionChanged;

        private readonly List<T> _listItems;
        private int _intChangeCount = 0;

        private readonly IComparer<T> _comparerIndex;

        /// <summary>
        /// Starts true so the first read loads the contents.
        /// </summary>
        private bool _bRefreshPending = true;
        private bool _bInRefresh = false;

        #endregion



        #region ~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~ Contructor ~~~~~~~~~~~~~~~~~~~~~~~~~~

        /// <summary>
        /// Default Constructor
        /// </summary>
        protected ObservableSortedNotify()
            : this(Comparer<T>.Default)
        {
        }



        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="comparerIndex">Comparer for (non-iniqueness) to controle the sorting order</param>
        protected ObservableSortedNotify(IComparer<T> comparerIndex)
        {
            // A null comparer falls back to the default ordering for T.
            _comparerIndex = comparerIndex ?? Comparer<T>.Default;
            _listItems = new List<T>();
        }

        #endregion
    }
}
