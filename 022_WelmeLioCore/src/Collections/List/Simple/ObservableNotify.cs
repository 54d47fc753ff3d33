using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using WelmeLio.Core.Collections.Constant;
using CollectionChangeAction = WelmeLio.Core.Collections.Constant.CollectionChangeAction;
using WelmeLio.Core.Collections.Events;
using WelmeLio.Core.Collections.Interfaces;

namespace WelmeLio.Core.Collections.List.Simple
{
    /// <summary>
    /// Unsorted, append-order list with lazy loading. It starts stale, and the first read runs
    /// RefreshContent and then raises one Reset. Items are not tracked for property changes.
    /// </summary>
    public abstract class ObservableNotify<T> : IObservableCollectionIndexed<T> 
    {
        #region ~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~ Items ~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~

        /// <summary>
        /// Gets a count of the number of elements
        /// </summary>
        public int Count
        {
            get
            {
                // Every read runs CheckRefresh first, so a getter can trigger loading and raise a
                // Reset.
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



        #region ~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~ Public Methods ~~~~~~~~~~~~~~~~~~~~~~~~~~~~~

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
        /// Gets a index value of where the element was found.
        /// </summary>
        /// <param name="tItem">Object to be found</param>
        /// <returns>The found index</returns>
        public int IndexOf(T tItem)
        {
            CheckRefresh();
            return _listItems.IndexOf(tItem);
        }

        /// <summary>
        /// Return true if an item is in the collection
        /// </summary>
        /// <param name="tItem">Item that is held in the collection</param>
        /// <returns>True | False</returns>
        public bool Contains(T tItem)
        {
            return (IndexOf(tItem) == -1) ? false : true;
        }


        #endregion

        
        
        #endregion



        #region ~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~ Events ~~~~~~~~~~~~~~~~~~~~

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
            // Changes made during RefreshContent are neither raised nor counted; listeners get
            // only the closing Reset.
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



        #region ~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~ Protected Methods ~~~~~~~~~~~~~~~~~~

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

        #region ~~~~~~~~~~~~~~~~~~~~ Adds ~~~~~~~~~~~~~~~~~

        /// <summary>
        /// Adds a value in the collection
        /// </summary>
        /// <param name="tItem">Value added to the collection</param>
        /// <returns>Index number of where the items was added</returns>
        protected int Add(T tItem)
        {
            int intIndex = _listItems.Count;
            _listItems.Add(tItem);
            OnCollectionChanged(CollectionChangeAction.Added, intIndex);

            return (intIndex);
        }

        /// <summary>Add a bunch of values by enumerations</summary>
        /// <param name="enumItems">Enumerable for items to add</param>
        protected void Add(IEnumerable<T> enumItems)
        {
            // A bulk add is reported as a Reseting/Reset pair rather than per-item Added events,
            // so listeners must rebuild. An empty enumerable still raises both.
            OnCollectionChanged(CollectionChangeAction.Reseting, -1);

            foreach (T tItem in enumItems)
            {
                _listItems.Add(tItem);
            }

            OnCollectionChanged(CollectionChangeAction.Reset, -1);
        }

        /// <summary>Sets to a bunch of values by enumerations</summary>
        /// <param name="enumItems">Enumerable for items to add</param>
        protected void Set(IEnumerable<T> enumItems)
        {
            OnCollectionChanged(CollectionChangeAction.Reseting, -1);

            _listItems.Clear();

            // A null argument just empties the list, whereas Add(IEnumerable) would throw on null.
            if (enumItems != null)
            {
                foreach (T tItem in enumItems)
                {
                    _listItems.Add(tItem);
                }
            }

            OnCollectionChanged(CollectionChangeAction.Reset, -1);
        }

        #endregion

        #region ~~~~~~~~~~~~~~~~ Removes ~~~~~~~~~~~~~~~~~~~~~~

        /// <summary>
        /// Removes the element from the list
        /// </summary>
        /// <param name="tItem">Element to remove</param>
        /// <returns>True | False if element removed or not</returns>
        protected bool Remove(T tItem)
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
        /// <param name="intIndex">Index of where to remove element</param>
        /// <exception cref="System.ArgumentOutOfRangeException">
        /// The <i>intIndex</i> parameter is not a valid index in the List.
        ///</exception>
        protected void RemoveAt(int intIndex)
        {
            // Raised before removal so the item is still at intIndex. An invalid index throws only
            // after Removing has already been raised.
            OnCollectionChanged(CollectionChangeAction.Removing, intIndex);

            _listItems.RemoveAt(intIndex);

            OnCollectionChanged(CollectionChangeAction.Removed, intIndex);
        }

        /// <summary>
        /// Removes all elements from the list
        /// </summary>
        protected void Clear()
        {
            OnCollectionChanged(CollectionChangeAction.Reseting, -1);

            _listItems.Clear();

            OnCollectionChanged(CollectionChangeAction.Reset, -1);
        }

        #endregion

        #region ~~~~~~~~~~~~~~~~~~~~ Indexes ~~~~~~~~~~~~~~~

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

        #endregion



        #region ~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~ Private Methods ~~~~~~~~~~~~~~~~~~~~~~~~~

        /// <summary>
        /// Checks if we ned to refresh catch up
        /// </summary>
        private void CheckRefresh()
        {
            if (_bRefreshPending)
            {
                // The flag is cleared first, so a throwing refresh is not retried and reads inside
                // RefreshContent do not recurse.
                _bRefreshPending = false;
                try
                {
                    _bInRefresh = true;
                    RefreshContent();
                }
                finally
                {
                    // Events are re-enabled even on failure. The exception then propagates and
                    // skips the Reset.
                    _bInRefresh = false;
                }

                // Fire off an END refresh
                OnCollectionChanged(CollectionChangeAction.Reset, -1);

            }
        }

        #endregion



        #region ~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~ Vars ~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~

        private event CollectionChangeEventIndexedDelegate<T> _evntCollectionChanged;

        private readonly List<T> _listItems;
        private int _intChangeCount = 0;

        /// <summary>
        /// Starts true so the first read loads the contents.
        /// </summary>
        private bool _bRefreshPending = true;
        private bool _bInRefresh = false;

        #endregion



        #region ~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~ Constructors ~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~

        /// <summary>
        /// Default Constructor
        /// </summary>
        protected ObservableNotify()
        {
            _listItems = new List<T>();
        }

        /// <summary>
        /// Initialize with a source of T items
        /// </summary>
        /// <param name="enumItems">Collection source that holds T items.</param>
        protected ObservableNotify(IEnumerable<T> enumItems)
        {
            // Seed items are copied without raising events, but the pending flag still triggers a
            // refresh on first read.
            _listItems = new List<T>(enumItems);
        }
        #endregion
    }
}
