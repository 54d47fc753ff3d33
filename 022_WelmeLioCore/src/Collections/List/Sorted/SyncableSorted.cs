using System;
using System.Collections;
using System.Collections.Generic;
using WelmeLio.Core.Collections.Constant;
using WelmeLio.Core.Collections.Events;
using WelmeLio.Core.Collections.Interfaces;

namespace WelmeLio.Core.Collections.List.Sorted
{
    /// <summary>
    /// A syncable collection that is sorted.
    /// </summary>
    /// <typeparam name="T">Type</typeparam>
    public class SyncableSorted<T> : ISyncableCollectionSorted<T>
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
        public SyncableSorted()
            : this(Comparer<T>.Default)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="comparerIndex">Comparer for index (not equiliness) to controle the binary search</param>
        public SyncableSorted(IComparer<T> comparerIndex)
        {
            _comparerIndex = comparerIndex ?? Comparer<T>.Default;
            _listItems = new List<T>();
        }

        /// <summary>
        /// Constructor that populates the items with what's sent.
        /// </summary>
        /// <param name="enumItems">Starter collection to add elements</param>
        public SyncableSorted(IEnumerable<T> enumItems)
            : this(enumItems, Comparer<T>.Default)
        {
        }

        /// <summary>
        /// Constructor that populates the items with what's sent.
        /// </summary>
        /// <param name="enumItems">Starter collection to add elements</param>
        /// <param name="comparerIndex">Comparer for index (not equiliness) to controle the binary search</param>
        public SyncableSorted(IEnumerable<T> enumItems, IComparer<T> comparerIndex)
        {
            _comparerIndex = comparerIndex ?? Comparer<T>.Default;
            // Initial items are not raised as events and are not checked for duplicate keys.
            _listItems = new List<T>(enumItems);
            // Sorts with the argument and not the stored comparer. A null argument makes List.Sort
            // use the default comparer, which matches the fallback above.
            _listItems.Sort(comparerIndex);
        }

        #endregion


        #region ~~~~~~~~~~~~~~~~~~~~~~~~~~~ Items ~~~~~~~~~~~~~~~~~~~~~~~~~~~~~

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
        /// <exception cref="System.ArgumentOutOfRangeException">
        /// The <i>intIndex</i> parameter is less than 0, or greater than the number of items.
        ///</exception>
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


        /// <summary>
        /// Adds an item sorted into the collection
        /// </summary>
        /// <param name="tItem">Item to add</param>
        /// <returns>Index added into the collection (at this time)</returns>
        /// <exception cref="System.ArgumentException">
        /// Item already exists in the collection
        /// </exception>
        public int Add(T tItem)
        {
            // Find the place to add it.
            int intIndex = FindPosition(tItem);
            // Uniqueness is decided by the comparer: an item with an equal key counts as already
            // present even if it is a different instance.
            if (intIndex >= 0)
                throw new ArgumentException("Item already exists in the collection.");
            
            // Not found so insert it...
            // ~ operator binary NOT
            //      -1 = ~0 = bitwise compliment = returns position index of the item
            //      -2 = ~1 = bitwise compliment = returns position index of the item
            //      -3 = ~2 = bitwise compliment = returns position index of the item  ...etc...
            intIndex = ~intIndex;
            _listItems.Insert(intIndex, tItem);

            OnCollectionChanged(CollectionChangeAction.Added, intIndex);

            return (intIndex);
        }

        /// <summary>
        /// Adds an item sorted into the collection. 
        /// If it's already in the collection, it replaces it with the new instance.
        /// </summary>
        /// <param name="tItem">Item to add</param>
        /// <returns>Index added into the collection (at this time)</returns>
        public int AddReplace(T tItem)
        {
            // Find the place to add it.
            int intIndex = FindPosition(tItem);
            if (intIndex < 0)
            {
                // Not found so insert it...
                // ~ operator binary NOT
                //      -1 = ~0 = bitwise compliment = returns position index of the item
                //      -2 = ~1 = bitwise compliment = returns position index of the item
                //      -3 = ~2 = bitwise compliment = returns position index of the item  ...etc...
                intIndex = ~intIndex;
                _listItems.Insert(intIndex, tItem);

                OnCollectionChanged(CollectionChangeAction.Added, intIndex);
            }
            else
            {
                // Replace it in the collection. It has the same sorted
                // place so for that we don't have to worry about changing the collection
                _listItems[intIndex] = tItem;

                // Mark that we changed
                OnCollectionChanged(CollectionChangeAction.Changed, intIndex);
            }

            return (intIndex);
        }


        /// <summary>
        /// Adds items sorted into the collection
        /// </summary>
        /// <param name="enumItems">Items to add to the collection</param>
        /// <returns>Items added to the collection</returns>
        public int Add(IEnumerable<T> enumItems)
        {
            int intIndex;
            int intItemsAdded = 0;

            // We go thru the enumerable and add them as we go, skipping duplicates
            foreach (T tItem in enumItems)
            {
                // Find where it should be sorted.
                intIndex = FindPosition(tItem);
                // Items whose key is already present, including ones repeated within enumItems,
                // are skipped silently rather than throwing as the single Add does.
                if (intIndex >= 0)
                    continue;

                // Not found so insert it...
                intIndex = ~intIndex;
                _listItems.Insert(intIndex, tItem);

                // Mark that we changed
                OnCollectionChanged(CollectionChangeAction.Added, intIndex);
                intItemsAdded++;
            }

            return (intItemsAdded);
        }



        /// <summary>
        /// Removes the element from the list
        /// </summary>
        /// <param name="enumElements">Elements to remove</param>
        /// <returns>Elements removed (not including duplicates or items already removed, etc)</returns>
        public int Remove(IEnumerable<T> enumElements)
        {
            int intElements = 0;

            // For each element, find the index and remove them if found
            int intIndex;
            foreach (T tItem in enumElements)
            {
                // Uses the default equality rather than the comparer, so an equal-key but
                // different instance is not removed here, although IndexOf would report it.
                intIndex = _listItems.IndexOf(tItem);
                if (intIndex != -1)
                {
                    RemoveAt(intIndex);
                    intElements++;
                }
            }

            return (intElements);
        }


        /// <summary>
        /// Removes the element from the list
        /// </summary>
        /// <param name="tItem">Element to remove</param>
        /// <returns>true or false</returns>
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
        /// <param name="intIndex">Index to remove the item at</param>
        /// <exception cref="System.ArgumentOutOfRangeException">
        /// The <i>intIndex</i> parameter is less than 0, or greater than the number of items.
        ///</exception>
        public void RemoveAt(int intIndex)
        {
            // Get the element to remove
            T tItem = _listItems[intIndex];

            // Raised while the item is still at intIndex so listeners can read it.
            OnCollectionChanged(CollectionChangeAction.Removing, intIndex);

            _listItems.RemoveAt(intIndex);

            OnCollectionChanged(CollectionChangeAction.Removed, intIndex);
        }



        /// <summary>
        /// Removes all elements from the List.
        /// </summary>
        public void Clear()
        {
            OnCollectionChanged(CollectionChangeAction.Reseting, -1);

            _listItems.Clear();

            OnCollectionChanged(CollectionChangeAction.Reset, -1);
        }



        /// <summary>
        /// Searches for the specified element.
        /// </summary>
        /// <param name="tItem">Item to find</param>
        /// <returns>-1 or the index of the item</returns>
        public int IndexOf(T tItem)
        {
            int intResult = FindPosition(tItem);
            if (intResult < 0)
                return (-1);

            return (intResult);
        }


        /// <summary>
        /// Determines whether the specified item is in the list.
        /// </summary>
        /// <param name="tItem">Item to find</param>
        /// <returns>True or False</returns>
        public bool Contains(T tItem)
        {
            return (IndexOf(tItem) == -1) ? false : true;
        }


        /// <summary>
        ///   Determines whether the Syncable collection contains
        /// exactly the same elements as the specified collection.
        /// </summary>
        /// <param name="listComp">Collection to compair to</param>
        /// <returns>True is exactly same, else false</returns>
        public bool SetEquals(SyncableSorted<T> listComp)
        {
            // if (count has changed) -- not the same
            if (_listItems.Count != listComp._listItems.Count)
                return false;

            // count is same, check each element to itself...
            for (int intN = 0; intN < _listItems.Count; intN++)
            {
                // if the 2 elements are not equal...
                if (!object.Equals(_listItems[intN], listComp._listItems[intN]))
                    return false;
            }

            return true;
        }

        #endregion

        #region ~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~ Events ~~~~~~~~~~~~~~~~~~~~~~~~~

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

        #endregion
        #region ~~~~~~~~~~~~~~~~~~~~~~~~~~~~~ Protected Methods ~~~~~~~~~~~~~~~~~~~~~~~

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
        /// Returns the position index found or the next positive location
        /// element in one's completement
        /// </summary>
        /// <param name="tItem">Item to find the position of</param>
        /// <returns>
        /// <para>Position index that the item is in the collection</para>
        /// <para>If negative, you can then find the approximate position (item is larger 
        /// then that location number) with ~retVal</para>
        /// </returns>
        private int FindPosition(T tItem)
        {
            // A negative result is the complement of the insertion point. For example, -1 means
            // insert at 0.
            return _listItems.BinarySearch(tItem, _comparerIndex);
        }

        #endregion
    }
}
