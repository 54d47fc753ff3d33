/*
 * Keeps an ordered list of items and reports edits to subscribers through CollectionChanged,
 * passing an action and the affected index or indexes. Add and Insert raise one Added event.
 * Removals and moves raise a pair of events around the change: Removing then Removed, or Moving
 * then Moved. Clear and Load bracket a bulk change with Reseting and Reset, using index -1. Each
 * raise also increases a change counter, which derived classes can read and zero with
 * ChangeCountReset to learn whether anything happened since the last reset.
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
	public class SyncableIndexed<T> : ISyncableCollectionIndexed<T>, IMoveableCollection<T> {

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

		public SyncableIndexed() {
			_listItems = new List<T>();
		}

		/// <summary>
		/// Copies the given sequence into a new list without raising any event, so ChangeCount
		/// starts at zero.
		/// </summary>
		public SyncableIndexed(IEnumerable<T> enumItems) {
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
		/// The index is taken before adding, so it equals the new item's position at the end; on a
		/// 3-item list the item lands at, and the method returns, 3.
		/// </summary>
		public int Add(T tItem) {
			int intIndex = _listItems.Count;

			_listItems.Add(tItem);

			OnCollectionChanged(CollectionChangeAction.Added, intIndex);

			return intIndex;
		}

		public void Insert(int intIndex, T tItem) {
			_listItems.Insert(intIndex, tItem);

			OnCollectionChanged(CollectionChangeAction.Added, intIndex);
		}

		/// <summary>
		/// Only the first equal item is removed, and it goes through RemoveAt so the same Removing
		/// and Removed pair is raised.
		/// </summary>
		public bool Remove(T tItem) {
			int intIndex = _listItems.IndexOf(tItem);

			if (intIndex != -1) {
				RemoveAt(intIndex);
				return true;
			}

			return false;
		}

		public void RemoveAt(int intIndex) {
			// Removing is raised while the item is still at intIndex, so handlers can still read
			// it with the indexer.
			OnCollectionChanged(CollectionChangeAction.Removing, intIndex);

			_listItems.RemoveAt(intIndex);

			OnCollectionChanged(CollectionChangeAction.Removed, intIndex);
		}

		public bool MoveTo(T item, int intIndexTo) {
			int intIndexFrom = IndexOf(item);

			return intIndexFrom != -1 && MoveTo(intIndexFrom, intIndexTo);

		}

		/// <summary>
		/// Returns false without events when the indexes match or the target is outside 0..Count-1.
		/// Removing first and then inserting at intIndexTo leaves the item at exactly that index:
		/// on [A,B,C], MoveTo(0,2) gives [B,C] and then [B,C,A].
		/// </summary>
		public bool MoveTo(int intIndexFrom, int intIndexTo) {
			if (intIndexFrom == intIndexTo) {
				return false;
			}

			if (intIndexTo >= 0 && intIndexTo < _listItems.Count) {
				// Moving carries (from, to) and the later Moved carries (to, from), so after the
				// move handlers get the new position first.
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

		public bool MoveItem(T item, int intAmount) {
			int intIndexFrom = IndexOf(item);

			return intIndexFrom != -1 && MoveItem(intIndexFrom, intAmount);
		}

		/// <summary>
		/// Moves by a signed offset: from index 2 with intAmount -1 the target is 1, which raises
		/// Moving(2,1) and then Moved(1,2). A zero offset, or a target outside the list, returns
		/// false with no events.
		/// </summary>
		public bool MoveItem(int intIndexFrom, int intAmount) {
			if (intAmount == 0) {
				return false;
			}

			var intNewIndex = intIndexFrom + intAmount;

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

		public bool Clear() {
			// An empty list returns false at once and raises nothing, so the change count stays
			// the same.
			if (_listItems.Count == 0) { return false; }

			// Signal that it is being removed
			OnCollectionChanged(CollectionChangeAction.Reseting, intIndex: -1);

			_listItems.Clear();

			// Signal that it has been removed
			OnCollectionChanged(CollectionChangeAction.Reset, intIndex: -1);

			return true;
		}

		/// <summary>
		/// Unlike Clear, this always raises Reseting and Reset, even when the list was empty and
		/// stays empty.
		/// </summary>
		public void Load(IEnumerable<T> enumItems) {
			// Signal that it is being removed
			OnCollectionChanged(CollectionChangeAction.Reseting, intIndex: -1);

			_listItems.Clear();

			foreach (T item in enumItems) {
				_listItems.Add(item);
			}

			// Signal that it has been removed
			OnCollectionChanged(CollectionChangeAction.Reset, intIndex: -1);
		}

		public int IndexOf(T tItem) {
			return _listItems.IndexOf(tItem);
		}

		public bool Contains(T tItem) {
			return _listItems.Contains(tItem);
		}

		#endregion

		#region [ Event Declarations ]

		/// <summary>
		/// The counter is increased before the subscriber check, so changes are counted even when
		/// no one is listening.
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
