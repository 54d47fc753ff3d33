/*
 * Holds an indexed list that only derived classes can change, through underscore-prefixed
 * protected methods that raise an indexed change event around each edit. Single-item edits raise
 * Added, a Removing/Removed pair, or a Moving/Moved pair carrying both indexes. Bulk edits raise a
 * Reseting/Reset pair with index -1. Every raised notification bumps a change counter that
 * ChangeCountReset returns and zeros. Reads and searches go straight to the underlying list with
 * no refresh step.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using WelmeLio.Core.Collections.Events;
using CollectionChangeAction = WelmeLio.Core.Collections.Constant.CollectionChangeAction;
using WelmeLio.Core.Collections.Interfaces;

namespace WelmeLio.Core.Collections
{
    public class SyncableIndexedReadonly<T> : IObservableCollectionIndexed<T>
    {
        private readonly List<T> _listItems;

        /// <summary>
        /// Incremented for every notification raised, with or without subscribers, so a move or
        /// removal adds two.
        /// </summary>
        private int _intChangeCount;

        protected SyncableIndexedReadonly()
        {
            _listItems = new List<T>();
        }

        protected SyncableIndexedReadonly(IEnumerable<T> enumItems)
        {
            _listItems = new List<T>(enumItems);
        }

        public int Count => _listItems.Count;

        public int ChangeCount => _intChangeCount;

        public T this[int intIndex] => _listItems[intIndex];

        public IEnumerator<T> GetEnumerator()
        {
            return _listItems.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _listItems.GetEnumerator();
        }

        protected int _Add(T tItem)
        {
            // Capture the index BEFORE adding the item
            var intIndex = _listItems.Count;

            _listItems.Add(tItem);

            OnCollectionChanged(CollectionChangeAction.Added, intIndex);

            return intIndex;
        }

        /// <summary>
        /// List.Insert accepts indexes 0 through Count; the item previously at intIndex and those
        /// after it shift up by one, yet only the single Added is raised.
        /// </summary>
        protected void _Insert(int intIndex, T tItem)
        {
            _listItems.Insert(intIndex, tItem);

            OnCollectionChanged(CollectionChangeAction.Added, intIndex);
        }

        /// <summary>
        /// Removes the first item equal to tItem; it returns false with no events when nothing
        /// matches.
        /// </summary>
        protected bool _Remove(T tItem)
        {
            var intIndex = _listItems.IndexOf(tItem);

            if (intIndex != -1)
            {
                _RemoveAt(intIndex);

                return true;
            }

            return false;
        }

        protected void _RemoveAt(int intIndex)
        {
            OnCollectionChanged(CollectionChangeAction.Removing, intIndex);

            _listItems.RemoveAt(intIndex);

            OnCollectionChanged(CollectionChangeAction.Removed, intIndex);
        }

        /// <summary>
        ///     MoveTo will physically move an item from where it is to a new position.
        ///     MoveItem just shifts an item up or down.
        /// </summary>
        protected bool _MoveTo(T item, int intIndexTo)
        {
            // Uses the first equal item; an item not in the list gives false and raises nothing.
            var intIndex = IndexOf(item);

            return intIndex != -1 && _MoveTo(intIndex, intIndexTo);
        }

        /// <summary>
        /// The item is removed and then reinserted at intIndexTo, so it ends exactly at that index.
        /// For example, moving from 0 to 2 in [a,b,c,d] gives [b,c,a,d]. Equal indexes or a target
        /// outside 0..Count-1 return false without events. A source index out of range makes the
        /// list indexer throw before any event.
        /// </summary>
        protected bool _MoveTo(int intIndexFrom, int intIndexTo)
        {
            if (intIndexFrom == intIndexTo)
            {
                return false;
            }

            if (intIndexTo < 0 || intIndexTo >= _listItems.Count)
            {
                return false;
            }

            var item = _listItems[intIndexFrom];

            // Moving carries (from, to) before the change; Moved carries (to, from) once the list
            // has been rearranged.
            OnCollectionChanged(CollectionChangeAction.Moving, intIndexFrom, intIndexTo);

            _listItems.RemoveAt(intIndexFrom);
            _listItems.Insert(intIndexTo, item);

            OnCollectionChanged(CollectionChangeAction.Moved, intIndexTo, intIndexFrom);

            return true;
        }

        /// <summary>
        ///     MoveItem will move an item up or down. MoveTo is the physical MoveTo this just
        ///     shifts an item up or down.
        /// </summary>
        protected bool _MoveItem(T item, int intAmount)
        {
            var intIndex = IndexOf(item);

            return intIndex != -1 && _MoveItem(intIndex, intAmount);
        }

        /// <summary>
        /// The target is the source plus intAmount. From index 1, an amount of -1 moves the item to
        /// 0. From 3 with +2 in a four-item list the target is 5, which fails the bounds check and
        /// returns false with no events.
        /// </summary>
        protected bool _MoveItem(int intIndexFrom, int intAmount)
        {
            if (intAmount == 0)
            {
                return false;
            }

            var intIndexTo = intIndexFrom + intAmount;

            if (intIndexTo < 0 || intIndexTo >= _listItems.Count)
            {
                return false;
            }

            var item = _listItems[intIndexFrom];

            OnCollectionChanged(CollectionChangeAction.Moving, intIndexFrom, intIndexTo);

            _listItems.RemoveAt(intIndexFrom);
            _listItems.Insert(intIndexTo, item);

            OnCollectionChanged(CollectionChangeAction.Moved, intIndexTo, intIndexFrom);

            return true;
        }

        /// <summary>
        /// An empty list returns false and raises nothing; otherwise one Reseting/Reset pair is
        /// raised and true is returned.
        /// </summary>
        protected bool _Clear()
        {
            if (_listItems.Count == 0)
            {
                return false;
            }

            OnCollectionChanged(CollectionChangeAction.Reseting, -1);

            _listItems.Clear();

            OnCollectionChanged(CollectionChangeAction.Reset, -1);

            return true;
        }

        /// <summary>
        /// Replaces all content and always raises a Reseting/Reset pair. enumItems must not be
        /// null: the loop throws on null after Reseting has been raised and the list cleared.
        /// </summary>
        protected void _Load(IEnumerable<T> enumItems)
        {
            OnCollectionChanged(CollectionChangeAction.Reseting, -1);

            _listItems.Clear();

            foreach (var item in enumItems)
            {
                _listItems.Add(item);
            }

            OnCollectionChanged(CollectionChangeAction.Reset, -1);
        }

        public int IndexOf(T tItem)
        {
            return _listItems.IndexOf(tItem);
        }

        /// <summary>
        /// Returns default(T) when nothing matches, just as FindIndex returns -1.
        /// </summary>
        public T Find(Predicate<T> matchPredicate)
        {
            return _listItems.Find(matchPredicate);
        }

        public int FindIndex(Predicate<T> matchPredicate)
        {
            return _listItems.FindIndex(matchPredicate);
        }

        public bool Contains(T tItem)
        {
            return _listItems.Contains(tItem);
        }

        private event CollectionChangeEventIndexedDelegate<T> _evntCollectionChanged;
        public event CollectionChangeEventIndexedDelegate<T> CollectionChanged
        {
            add => _evntCollectionChanged += value;
            remove => _evntCollectionChanged -= value;
        }

        protected virtual void OnCollectionChanged(CollectionChangeAction changeAction, int intIndex)
        {
            ++_intChangeCount;

            if (_evntCollectionChanged != null)
            {
                var args = new CollectionChangeEventIndexedEventArgs<T>(changeAction, intIndex);

                _evntCollectionChanged(this, args);
            }
        }

        protected virtual void OnCollectionChanged(CollectionChangeAction changeAction, int intIndex, int intOtherIndex)
        {
            ++_intChangeCount;

            if (_evntCollectionChanged != null)
            {
                var args = new CollectionChangeEventIndexedEventArgs<T>(changeAction, intIndex, intOtherIndex);

                _evntCollectionChanged(this, args);
            }
        }

        protected int ChangeCountReset()
        {
            var intValue = _intChangeCount;

            _intChangeCount = 0;

            return intValue;
        }
    }
}
