/*
 * Provides an ordered, event-raising list whose public members only read: count, change count,
 * indexer, enumeration and searches. Every edit is a protected method with a leading underscore,
 * and both constructors are protected. Only a derived class can therefore create an instance and
 * decide which edits to expose. The edit methods raise the same CollectionChanged events and
 * increase the same change counter as the writable indexed list. A derived class can read and zero
 * that counter through ChangeCountReset.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using WelmeLio.Core.Collections.Events;
using CollectionChangeAction = WelmeLio.Core.Collections.Constant.CollectionChangeAction;
using WelmeLio.Core.Collections.Interfaces;

using WelmeLio.Core.Collections.Constant;

namespace WelmeLio.Core.Collections.List.Indexed {
	public class SyncableIndexedReadonly<T> : IObservableCollectionIndexed<T> {

		#region [ Declarations ]

		public event CollectionChangeEventIndexedDelegate<T> CollectionChanged {
			add { _evntCollectionChanged += value; }
			remove { _evntCollectionChanged -= value; }
		}

		private readonly List<T> _listItems;
		/// <summary>
		/// Indicates how many changes have occurred since it last was reset
		/// </summary>
		private int _intChangeCount;
		/// <summary>
		/// Local event container
		/// </summary>
		private event CollectionChangeEventIndexedDelegate<T> _evntCollectionChanged;

		#endregion

		#region [ Constructor(s) ]

		/// <summary>
		/// Protected, so the type can only be created through a derived class.
		/// </summary>
		protected SyncableIndexedReadonly() {
			_listItems = new List<T>();
		}

		/// <summary>
		/// Seeds the list from the sequence without raising events, so ChangeCount starts at zero.
		/// </summary>
		protected SyncableIndexedReadonly(IEnumerable<T> enumItems) {
			_listItems = new List<T>(enumItems);
		}

		#endregion

		#region [ Property Implentation ]

		public int Count => _listItems.Count;

		public int ChangeCount => _intChangeCount;

		public T this[int intIndex] => _listItems[intIndex];

		#endregion

		#region [ Enumerator Functions ]

		public IEnumerator<T> GetEnumerator() {
			return _listItems.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return _listItems.GetEnumerator();
		}

		#endregion

		#region [ Indexed Read/Write ]

		/// <summary>
		/// Returns the new item's index, which is the count before the add.
		/// </summary>
		protected int _Add(T tItem) {
			int intIndex = _listItems.Count;

			_listItems.Add(tItem);

			OnCollectionChanged(CollectionChangeAction.Added, intIndex);

			return intIndex;
		}

		/// <summary>
		/// Replaces the item in place and raises Changed rather than a remove/add pair, so handlers
		/// see the same index throughout. An index outside 0..Count-1 throws before any event.
		/// </summary>
		protected int _Set(int intIndex, T tItem) {
			_listItems[intIndex] = tItem;

			OnCollectionChanged(CollectionChangeAction.Changed, intIndex);

			return intIndex;
		}

		protected void _Insert(int intIndex, T tItem) {
			_listItems.Insert(intIndex, tItem);

			OnCollectionChanged(CollectionChangeAction.Added, intIndex);
		}

		/// <summary>
		/// Removes only the first equal item, through _RemoveAt, and returns false with no events
		/// when none is found.
		/// </summary>
		protected bool _Remove(T tItem) {
			int intIndex = _listItems.IndexOf(tItem);

			if (intIndex != -1) {
				_RemoveAt(intIndex);
				return true;
			}

			return false;
		}

		protected void _RemoveAt(int intIndex) {
			// Removing comes before the removal so handlers can still read the item at intIndex.
			OnCollectionChanged(CollectionChangeAction.Removing, intIndex);

			_listItems.RemoveAt(intIndex);

			OnCollectionChanged(CollectionChangeAction.Removed, intIndex);
		}

		protected bool _MoveTo(T item, int intIndexTo) {
			int intIndexFrom = IndexOf(item);

			return intIndexFrom != -1 && _MoveTo(intIndexFrom, intIndexTo);

		}

		/// <summary>
		/// Returns false without events when the indexes match or intIndexTo is outside 0..Count-1.
		/// Inserting at intIndexTo after the removal leaves the item at exactly that index: [A,B,C]
		/// with (2,0) becomes [C,A,B], and Moved then reports (0,2).
		/// </summary>
		protected bool _MoveTo(int intIndexFrom, int intIndexTo) {
			if (intIndexFrom == intIndexTo) {
				return false;
			}

			if (intIndexTo >= 0 && intIndexTo < _listItems.Count) {
				T item = _listItems[intIndexFrom];

				// Signal that it is being removed
				OnCollectionChanged(CollectionChangeAction.Moving, intIndexFrom, intIndexTo);

				_listItems.RemoveAt(intIndexFrom);
				_listItems.Insert(intIndexTo, item);

				// Signal that it has been moved
				OnCollectionChanged(CollectionChangeAction.Moved, intIndexTo, intIndexFrom);

				return true;
			}

			return false;
		}

		protected bool _MoveItem(T item, int intAmount) {
			int intIndexFrom = IndexOf(item);

			return intIndexFrom != -1 && _MoveItem(intIndexFrom, intAmount);
		}

		/// <summary>
		/// The target is the start index plus the signed offset; from 1 with +1 on three items the
		/// target is 2, which raises Moving(1,2) and then Moved(2,1).
		/// </summary>
		protected bool _MoveItem(int intIndexFrom, int intAmount) {
			if (intAmount == 0) {
				return false;
			}

			int intNewIndex = intIndexFrom + intAmount;

			if (intNewIndex >= 0 && intNewIndex < _listItems.Count) {
				T item = _listItems[intIndexFrom];

				// Signal that it is being removed
				OnCollectionChanged(CollectionChangeAction.Moving, intIndexFrom, intNewIndex);

				_listItems.RemoveAt(intIndexFrom);
				_listItems.Insert(intNewIndex, item);

				// Signal that it has been moved
				OnCollectionChanged(CollectionChangeAction.Moved, intNewIndex, intIndexFrom);

				return true;
			}

			return false;
		}

		/// <summary>
		/// Returns false and raises nothing on an empty list.
		/// </summary>
		protected bool _Clear() {
			if (_listItems.Count == 0) { return false; }

			// Signal that it is being removed
			OnCollectionChanged(CollectionChangeAction.Reseting, intIndex: -1);

			_listItems.Clear();

			// Signal that it has been removed
			OnCollectionChanged(CollectionChangeAction.Reset, intIndex: -1);

			return true;
		}

		/// <summary>
		/// Always raises Reseting and Reset around the replacement, even when both the old and new
		/// contents are empty.
		/// </summary>
		protected void _Load(IEnumerable<T> enumItems) {
			// Signal that it is being removed
			OnCollectionChanged(CollectionChangeAction.Reseting, intIndex: -1);

			_listItems.Clear();

			foreach (T item in enumItems) {
				_listItems.Add(item);
			}

			// Signal that it has been removed
			OnCollectionChanged(CollectionChangeAction.Reset, intIndex: -1);
		}

		/// <summary>
		/// Reversal moves every item, so it is reported as a whole reset with index -1 rather than
		/// as individual moves.
		/// </summary>
		protected void _ReverseOrder() {
			// Signal that it is being removed
			OnCollectionChanged(CollectionChangeAction.Reseting, intIndex: -1);

			_listItems.Reverse();

			// Signal that it has been removed
			OnCollectionChanged(CollectionChangeAction.Reset, intIndex: -1);
		}

		public int IndexOf(T tItem) {
			return _listItems.IndexOf(tItem);
		}

		/// <summary>
		/// Returns default(T), which is null for reference types, when nothing matches.
		/// </summary>
		public T Find(Predicate<T> matchPredicate) {
			return _listItems.Find(matchPredicate);
		}

		/// <summary>
		/// Returns -1 when nothing matches.
		/// </summary>
		public int FindIndex(Predicate<T> matchPredicate) {
			return _listItems.FindIndex(matchPredicate);
		}

		public bool Contains(T tItem) {
			return _listItems.Contains(tItem);
		}

		#endregion

		#region [ Event Declarations ]

		/// <summary>
		/// Counts every raised event, including those with no subscribers.
		/// </summary>
		protected virtual void OnCollectionChanged(CollectionChangeAction changeAction, int intIndex) {
			// Increment the change count whenever an event is raised
			_intChangeCount++;

			if (_evntCollectionChanged != null) {

				var args = new CollectionChangeEventIndexedEventArgs<T>(changeAction, intIndex);
				_evntCollectionChanged(this, args);
			}
		}

		protected virtual void OnCollectionChanged(CollectionChangeAction changeAction, int intIndex, int intOtherIndex) {
			// Increment the change count whenever an event is raised
			_intChangeCount++;

			if (_evntCollectionChanged != null) {

				var args = new CollectionChangeEventIndexedEventArgs<T>(changeAction, intIndex, intOtherIndex);

				_evntCollectionChanged(this, args);
			}
		}

		/// <summary>
		/// Resets the change count and returns the value
		/// </summary>
		/// <returns></returns>
		protected int ChangeCountReset() {
			int intChange = _intChangeCount;

			_intChangeCount = 0;

			return intChange;
		}

		#endregion

	} //END Class

} //END Namespace
