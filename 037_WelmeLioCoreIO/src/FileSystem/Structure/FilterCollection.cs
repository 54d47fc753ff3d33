using System;
using System.Collections;
using System.Collections.Generic;

namespace WelmeLio.Core.IO.FileSystem.Structure
{
    /// <summary>
    /// A collection of <see cref="Filter"/> objects.
    /// </summary>
    public class FilterCollection : IEnumerable<Filter>
    {
        // Member Variables
        private readonly List<Filter> _lstFilters;
        /// <summary>
        /// Fixed for the life of the collection; every Filter it holds reports this value as its
        /// Accept.
        /// </summary>
        private readonly bool   _bAccept;
        /// <summary>
        /// Raised on every change so that FilterAcceptReject can tell when its cached sorted list
        /// is out of date.
        /// </summary>
        private int _nVersion;

        /// <summary>
        /// Initializes a new empty filter collection.
        /// </summary>
        public FilterCollection() : this(true)
        {
        }

        /// <summary>
        /// Initializes a new empty filter collection.
        /// </summary>
        /// <param name="bAccept">This is the value returened by the
        /// <see cref="Filter.Accept"/> property of <see cref="Filter"/> items in this collection.</param>
        internal FilterCollection(bool bAccept)
        {
            // Version starts at zero, which differs from the -1 that FilterAcceptReject starts
            // with, so the first test always builds its list.
            _lstFilters = new List<Filter>();
            _bAccept = bAccept;
        }

        /// <summary>
        /// Returns the number of elements contained within in the collection.
        /// </summary>
        public int Count
        {
            get
            {
                return (_lstFilters.Count);
            }
        }

        /// <summary>
        /// Returns the version number of the collection for sychronization purposes.
        /// </summary>
        public int Version
        {
            get
            {
                return (_nVersion);
            }
        }

        /// <summary>
        /// Returns the <see cref="Filter"/> at the specified <paramref name="index"/>.
        /// </summary>
        public Filter this[int index]
        {
            get
            {
                return (_lstFilters[index]);
            }
        }

        #region IEnumerable
        /// <summary>
        /// Returns an <see cref="IEnumerator">IEnumerator</see> that iterates
        /// through the <see cref="FilterCollection"/> instance.
        /// </summary>
        /// <returns>A <see cref="IEnumerator">IEnumerator</see>
        /// for the <see cref="FilterCollection"/> instance.</returns>
        System.Collections.Generic.IEnumerator<Filter> System.Collections.Generic.IEnumerable<Filter>.GetEnumerator()
        {
            return ((System.Collections.Generic.IEnumerator<Filter>)_lstFilters.GetEnumerator());
        }

        /// <summary>
        /// Returns an <see cref="System.Collections.IEnumerator">IEnumerator</see> that iterates
        /// through the <see cref="FilterCollection"/> instance.
        /// </summary>
        /// <returns>A <see cref="System.Collections.IEnumerator">IEnumerator</see>
        /// for the <see cref="FilterCollection"/> instance.</returns>
        System.Collections.IEnumerator IEnumerable.GetEnumerator()
        {
            return ((System.Collections.IEnumerator)_lstFilters.GetEnumerator());
        }
        #endregion IEnumerable

        #region Methods
        /// <summary>
        /// Adds an item to the end of the list.
        /// </summary>
        /// <param name="strFilter">The expression of a new <see cref="Filter"/> to add to the list.</param>
        /// <returns>The index of the node added.</returns>
        public int Add(String strFilter)
        {
            return(Add(new Filter (strFilter)));
        }

        /// <summary>
        /// Adds an item to the end of the list.
        /// </summary>
        /// <param name="value">A new <see cref="Filter"/> to add to the list.</param>
        /// <returns>The index of the node added.</returns>
        public int Add(Filter value)
        {
            int nIndex = _lstFilters.Count;
            OnInsert(nIndex, value);
            // The index is taken before the add, so it equals the position of the new item.
            _lstFilters.Add(value);
            OnInsertComplete(nIndex, value);
            return (nIndex);
        }

        /// <summary>
        /// Insert a new <see cref="Filter"/> to the collection at the specified index..
        /// </summary>
        /// <param name="index">The zero-based index in which to insert the new node.</param>
        /// <param name="value">The <see cref="Filter"/> to insert.</param>
        public void Insert(int index, Filter value)
        {
            OnInsert(index, value);
            _lstFilters.Insert(index, value);
            OnInsertComplete(index, value);
        }

        /// <summary>
        /// Removes the specified <see cref="Filter"/> from the collection.
        /// </summary>
        /// <param name="value">The <see cref="Filter"/> to remove.</param>
        public void Remove(Filter value)
        {
            // A filter that is not in the list gives -1, and RemoveAt then throws
            // ArgumentOutOfRangeException before the completion step runs.
            int nIndex = IndexOf(value);
            OnRemove(nIndex, value);
            _lstFilters.RemoveAt(nIndex);
            OnRemoveComplete(nIndex, value);
        }

        /// <summary>
        /// Removes the <see cref="Filter"/> at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the <see cref="Filter"/> to remove.</param>
        public void RemoveAt(int index)
        {
            Filter file = this[index];
            OnRemove(index, file);
            _lstFilters.RemoveAt(index);
            OnRemoveComplete(index, file);
        }

        /// <summary>
        /// Removes all items from the collection.
        /// </summary>
        public void Clear()
        {
            // Owners are cleared and the version raised before the list empties, while the items
            // can still be walked.
            OnClear();
            _lstFilters.Clear();
            OnClearComplete();
        }

        /// <summary>
        /// Determines whether the specified <see cref="Filter"/> exits in the collection.
        /// </summary>
        /// <param name="value">The <see cref="Filter"/> to find in the collection.</param>
        /// <returns>True if the item exists in the list.</returns>
        public bool Contains(Filter value)
        {
            return (_lstFilters.Contains(value));
        }

        /// <summary>
        /// Determines the index of the item.
        /// </summary>
        /// <param name="value">The <see cref="Filter"/> to find in the collection.</param>
        /// <returns>The zero-based index of the associated collection item
        /// or -1 if the <paramref name="value"/> is not in the collection.</returns>
        public int IndexOf(Filter value)
        {
            return (_lstFilters.IndexOf(value));
        }
        #endregion Methods

        #region Internal Interface
        // Private Member Functions
        internal bool _Accept
        {
            get
            {
                return (_bAccept);
            }
        }
        #endregion Internal Interface

        #region Protected Methods and Events
        /// <summary>
        /// Performed before the collection is cleared.
        /// </summary>
        protected virtual void OnClear()
        {
            // Each orphaned filter reports Accept as true from then on.
            foreach (Filter filter in _lstFilters)
            {
                filter._Owner = null;
            }
            _nVersion++;
        }

        protected virtual void OnClearComplete()
        {
        }

        protected virtual void OnInsert(int index, Filter value)
        {
        }

        protected virtual void OnInsertComplete(int index, Filter value)
        {
            // Setting the owner resets the filter's weighting to zero when the owner changes.
            value._Owner = this;
            // The version is raised only after the item is in the list, so a reader that sees the
            // new version also sees the item.
            _nVersion++;
        }

        protected virtual void OnRemove(int index, Filter value)
        {
        }

        protected virtual void OnRemoveComplete(int index, Filter value)
        {
            value._Owner = null;
            _nVersion++;
        }

        protected virtual void OnSet(int index, Filter value)
        {
        }

        protected virtual void OnSetComplete(int index, Filter value)
        {
            value._Owner = this;
            _nVersion++;
        }

        /// <summary>
        /// Raised when a filter changes in a way that may affect how matches are ordered.
        /// </summary>
        internal void OnItemChanged(Filter filtChange)
        {
            _nVersion++;
        }
        #endregion Protected Methods and Events
    }
}
