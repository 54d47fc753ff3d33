/*
 * Keeps an indexed list that derived classes fill, either directly through the protected mutators
 * or lazily through RefreshContent, and raises an indexed change event for each mutation. A
 * pending-refresh flag is set at construction and by MarkForRefresh, and every public read checks
 * it. The first read after marking therefore runs RefreshContent once and then announces a single
 * Reset. While RefreshContent runs, notifications and the change counter are suppressed, so a
 * derived class can rebuild with Add, Set or Clear without flooding subscribers. ChangeCount
 * tallies raised notifications until ChangeCountReset reads and zeros it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using WelmeLio.Core.Collections.Events;
using CollectionChangeAction = WelmeLio.Core.Collections.Constant.CollectionChangeAction;
using WelmeLio.Core.Collections.Interfaces;

namespace WelmeLio.Core.Collections
{
    public abstract class ObservableNotify<T> : IObservableCollectionIndexed<T>
    {
        private readonly List<T> _listItems;

        /// <summary>
        /// Incremented once per notification that passes the in-refresh check, whether or not
        /// anyone subscribed; a removal counts two, Removing and Removed.
        /// </summary>
        private int _intChangeCount;
        /// <summary>
        /// Starts true, so the first read of any public member calls RefreshContent before
        /// returning data.
        /// </summary>
        private bool _bRefreshPending = true;

        /// <summary>
        /// True only while RefreshContent runs; OnCollectionChanged returns early then, so rebuild
        /// steps neither fire events nor count.
        /// </summary>
        private bool _bInRefresh;

        protected ObservableNotify()
        {
            _listItems = new List<T>();
        }

        protected ObservableNotify(IEnumerable<T> enumItems)
        {
            _listItems = new List<T>(enumItems);
        }

        public int Count
        {
            get
            {
                CheckRefresh();
                return _listItems.Count;
            }
        }

        /// <summary>
        /// Reading this can run a pending refresh first, so the value returned already includes
        /// that refresh's Reset notification.
        /// </summary>
        public int ChangeCount
        {
            get
            {
                CheckRefresh();
                return _intChangeCount;
            }
        }

        public T this[int intIndex]
        {
            get
            {
                CheckRefresh();
                return _listItems[intIndex];
            }
        }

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
        /// Forces a rebuild now: it marks the list pending, then CheckRefresh runs RefreshContent
        /// and raises one Reset.
        /// </summary>
        public void Refresh()
        {
            MarkForRefresh();

            CheckRefresh();
        }

        public void RefreshIfNeeded()
        {
            CheckRefresh();
        }

        public int IndexOf(T tItem)
        {
            CheckRefresh();
            return _listItems.IndexOf(tItem);
        }

        /// <summary>
        /// Goes through IndexOf, so it can trigger a pending refresh; matching uses the list's
        /// equality, with -1 meaning not found.
        /// </summary>
        public bool Contains(T tItem)
        {
            return IndexOf(tItem) != -1;
        }

        private event CollectionChangeEventIndexedDelegate<T> _evntCollectionChanged;
        public event CollectionChangeEventIndexedDelegate<T> CollectionChanged
        {
            add => _evntCollectionChanged += value;

            remove => _evntCollectionChanged -= value;
        }

        protected virtual void OnCollectionChanged(CollectionChangeAction changeAction, int intIndex)
        {
            if (_bInRefresh)
            {
                return;
            }
         
            ++_intChangeCount;

            if (_evntCollectionChanged != null)
            {
                var args = new CollectionChangeEventIndexedEventArgs<T>(changeAction, intIndex);

                _evntCollectionChanged(this, args);
            }
        }

        protected virtual void OnCollectionChanged(CollectionChangeAction changeAction, int intIndex, int intIndexOther)
        {
            if (_bInRefresh)
            {
                return;
            }

            ++_intChangeCount;

            if (_evntCollectionChanged != null)
            {
                var args = new CollectionChangeEventIndexedEventArgs<T>(changeAction, intIndex, intIndexOther);

                _evntCollectionChanged(this, args);
            }
        }

        /// <summary>
        /// Empty by default; override to repopulate the list. Mutations made here raise no events
        /// and do not count, because _bInRefresh is set around the call.
        /// </summary>
        protected virtual void RefreshContent()
        {
        }

        protected void MarkForRefresh()
        {
            _bRefreshPending = true;
        }

        protected bool RefreshPending => _bRefreshPending;

        protected int Add(T tItem)
        {
            // Capture the index BEFORE adding the item
            var intIndex = _listItems.Count;

            // With three items already present the new item lands at index 3, which is both the
            // event index and the return value.
            _listItems.Add(tItem);

            OnCollectionChanged(CollectionChangeAction.Added, intIndex);

            return intIndex;
        }

        /// <summary>
        /// Appends without clearing; subscribers see one Reseting/Reset pair with index -1 instead
        /// of one Added per item.
        /// </summary>
        protected void Add(IEnumerable<T> enumItems)
        {
            OnCollectionChanged(CollectionChangeAction.Reseting, -1);

            foreach (var item in enumItems)
            {
                _listItems.Add(item);
            }

            OnCollectionChanged(CollectionChangeAction.Reset, -1);
        }

        /// <summary>
        /// Replaces the whole content; a null sequence leaves the list empty rather than throwing,
        /// and the Reseting/Reset pair is raised either way.
        /// </summary>
        protected void Set(IEnumerable<T> enumItems)
        {
            OnCollectionChanged(CollectionChangeAction.Reseting, -1);

            _listItems.Clear();

            if (enumItems != null)
            {
                foreach (var item in enumItems)
                {
                    _listItems.Add(item);
                }
            }

            OnCollectionChanged(CollectionChangeAction.Reset, -1);
        }

        /// <summary>
        /// Searches the list directly rather than through IndexOf, so no pending refresh runs; only
        /// the first equal item is removed.
        /// </summary>
        protected bool Remove(T tItem)
        {
            var intIndex = _listItems.IndexOf(tItem);

            if (intIndex != -1)
            {
                RemoveAt(intIndex);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Removing fires while the item is still at intIndex, so handlers can read it; Removed
        /// fires after later items have shifted down.
        /// </summary>
        protected void RemoveAt(int intIndex)
        {
            OnCollectionChanged(CollectionChangeAction.Removing, intIndex);

            _listItems.RemoveAt(intIndex);

            OnCollectionChanged(CollectionChangeAction.Removed, intIndex);
        }

        protected void Clear()
        {
            OnCollectionChanged(CollectionChangeAction.Reseting, -1);

            _listItems.Clear();

            OnCollectionChanged(CollectionChangeAction.Reset, -1);
        }

        protected int ChangeCountReset()
        {
            var intValue = _intChangeCount;

            _intChangeCount = 0;

            return intValue;
        }

        /// <summary>
        /// The flag is cleared before RefreshContent so reads made inside it do not recurse. The
        /// finally block resets _bInRefresh even if RefreshContent throws, and in that case no
        /// Reset is raised.
        /// </summary>
        private void CheckRefresh()
        {
            if (_bRefreshPending)
            {
                _bRefreshPending = false;

                try
                {
                    _bInRefresh = true;

                    RefreshContent();
                }
                finally
                {
                    _bInRefresh = false;
                }

                OnCollectionChanged(CollectionChangeAction.Reset, -1);
            }
        }
    }
}
