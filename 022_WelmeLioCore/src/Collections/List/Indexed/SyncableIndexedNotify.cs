/*
 * Provides the same ordered, event-raising list as the plain indexed version, but only for
 * reference items that raise PropertyChanged, and it also watches those items. The collection
 * subscribes Item_PropertyChanged to each item as it enters and unsubscribes it as it leaves. A
 * property change on a held item therefore becomes a Changed event at that item's index. Derived
 * classes can veto additions through OnAddFilter and ignore chosen item properties through
 * FilterChangedEvent. Each event also increases the change counter and raises PropertyChanged for
 * Count through the NotificationObject base, including events that leave Count unchanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using WelmeLio.Core.Collections.Events;
using CollectionChangeAction = WelmeLio.Core.Collections.Constant.CollectionChangeAction;
using WelmeLio.Core.Collections.Interfaces;

using WelmeLio.Core.Collections.Constant;

namespace WelmeLio.Core.Collections.List.Indexed {
	public class SyncableIndexedNotify<T> : Common.NotificationObject, ISyncableCollectionIndexed<T>, IMoveableCollection<T> where T : class, INotifyPropertyChanged {

		#region [ Declarations ]

		public event CollectionChangeEventIndexedDelegate<T> CollectionChanged {
			add { _evntCollectionChanged += value; }
			remove { _evntCollectionChanged -= value; }
		}

		/// <summary>
		/// Every stored item has Item_PropertyChanged attached: each add path subscribes and each
		/// remove path detaches, so the two must stay paired.
		/// </summary>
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

		#region [ Constructors ]

		public SyncableIndexedNotify() {
			_listItems = new List<T>();
		}

		#endregion

		#region [ Property Implementation ]

		/// <summary>
		/// Excluded from XML serialization, along with ChangeCount.
		/// </summary>
		[XmlIgnore]
		public int Count => _listItems.Count;

		[XmlIgnore]
		public int ChangeCount => _intChangeCount;

		public T this[int intIndex] => _listItems[intIndex];

		#endregion

		#region [ Enumeration Implementation ]

		public IEnumerator<T> GetEnumerator() {
			return _listItems.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return _listItems.GetEnumerator();
		}

		#endregion

		#region [ Indexed Read/Write ]

		/// <summary>
		/// A rejected item returns -1 and is not stored, subscribed or announced. Adding the same
		/// instance twice subscribes it twice, so one property change then raises two Changed
		/// events, both at its first index.
		/// </summary>
		public int Add(T tItem) {
			if (!OnAddFilter(tItem)) { return -1; }

			int intIndex = _listItems.Count;

			tItem.PropertyChanged += Item_PropertyChanged;

			_listItems.Add(tItem);

			OnCollectionChanged(CollectionChangeAction.Added, intIndex);

			return intIndex;
		}

		public void Insert(int intIndex, T tItem) {
			// A rejected item is dropped silently, and the caller has no return value to detect
			// it.
			if (!OnAddFilter(tItem)) { return; }

			tItem.PropertyChanged += Item_PropertyChanged;

			_listItems.Insert(intIndex, tItem);

			OnCollectionChanged(CollectionChangeAction.Added, intIndex);
		}

		public bool Remove(T tItem) {
			int intIndex = _listItems.IndexOf(tItem);

			if (intIndex != -1) {
				RemoveAt(intIndex);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Removes every item the predicate accepts and returns how many were removed. The index
		/// only advances when an item is kept, because RemoveAt shifts the next item into the same
		/// slot: on [A,B,C], removing A and B raises Removing/Removed at 0 twice and returns 2.
		/// </summary>
		public int Remove(Func<T, bool> funcRemove) {
			int intRemoveCount = 0;

			int intIndex = 0;
			while (intIndex < _listItems.Count) {
				T item = _listItems[intIndex];
				if (funcRemove(item)) {
					OnCollectionChanged(CollectionChangeAction.Removing, intIndex);

					item.PropertyChanged -= Item_PropertyChanged;

					_listItems.RemoveAt(intIndex);

					OnCollectionChanged(CollectionChangeAction.Removed, intIndex);

					intRemoveCount++;
				}
				else {
					intIndex++;
				}
			}

			return intRemoveCount;
		}

		public void RemoveAt(int intIndex) {
			// The item is fetched first so its handler can be detached; an out-of-range index
			// throws here before any event is raised.
			T item = _listItems[intIndex];

			// Signal that it is being removed
			OnCollectionChanged(CollectionChangeAction.Removing, intIndex);

			item.PropertyChanged -= Item_PropertyChanged;

			_listItems.RemoveAt(intIndex);

			// Signal that it has been removed
			OnCollectionChanged(CollectionChangeAction.Removed, intIndex);
		}

		public bool MoveTo(T item, int intIndexTo) {
			int intIndexFrom = IndexOf(item);

			return intIndexFrom != -1 && MoveTo(intIndexFrom, intIndexTo);

		}

		/// <summary>
		/// Moves leave the item's subscription in place, since the instance stays in the
		/// collection.
		/// </summary>
		public bool MoveTo(int intIndexFrom, int intIndexTo) {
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

		public bool MoveItem(T item, int intAmount) {
			int intIndexFrom = IndexOf(item);

			return intIndexFrom != -1 && MoveItem(intIndexFrom, intAmount);
		}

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
			if (_listItems.Count == 0) { return false; }

			// Signal that it is being removed
			OnCollectionChanged(CollectionChangeAction.Reseting, intIndex: -1);

			// Handlers are detached from every item before the list is emptied, so the old items'
			// property changes no longer reach this collection.
			for (int i = 0; i < _listItems.Count; i++) {
				T item = _listItems[i];
				item.PropertyChanged -= Item_PropertyChanged;
			}
			_listItems.Clear();

			// Signal that it has been removed
			OnCollectionChanged(CollectionChangeAction.Reset, intIndex: -1);

			return true;
		}

		/// <summary>
		/// Reseting is raised even for an empty list. The old items are detached before the new
		/// ones are stored and subscribed, and loaded items are not passed through OnAddFilter.
		/// </summary>
		public void Load(IEnumerable<T> enumItems) {
			// Signal that it is being cleared
			OnCollectionChanged(CollectionChangeAction.Reseting, intIndex: -1);

			for (int i = 0; i < _listItems.Count; i++) {
				T item = _listItems[i];
				item.PropertyChanged -= Item_PropertyChanged;
			}
			_listItems.Clear();

			foreach (T item in enumItems) {
				_listItems.Add(item);

				item.PropertyChanged += Item_PropertyChanged;
			}

			// Signal that it has been reset
			OnCollectionChanged(CollectionChangeAction.Reset, intIndex: -1);
		}

		public int IndexOf(T tItem) {
			return _listItems.IndexOf(tItem);
		}

		/// <summary>
		/// Scans in order and returns the first index the predicate accepts, or -1.
		/// </summary>
		public int IndexOf(Func<T, bool> funcMatch) {
			for (int intIndex = 0; intIndex < _listItems.Count; intIndex++) {
				if (funcMatch(_listItems[intIndex])) {
					return intIndex;
				}
			}
			return -1;
		}

		/// <summary>
		/// Returns null rather than throwing when nothing matches, which is possible because T is
		/// constrained to reference types.
		/// </summary>
		public T Find(Func<T, bool> funcMatch) {
			int intIndex = IndexOf(funcMatch);

			if (intIndex != -1) {
				return this[intIndex];
			}

			return null;
		}

		public bool Contains(T tItem) {
			return _listItems.Contains(tItem);
		}

		public bool Contains(Func<T, bool> funcMatch) {
			return IndexOf(funcMatch) != -1;
		}

		#endregion

		#region [ Operational Functions ]

		/// <summary>
		/// Hook for derived classes: returning false makes Add return -1 and Insert do nothing.
		/// Load does not consult it.
		/// </summary>
		protected virtual bool OnAddFilter(T item) {
			return true;
		}

		#endregion

		#region [ Event Declarations ]

		protected virtual void OnCollectionChanged(CollectionChangeAction changeAction, int intIndex) {
			// Increment the change count whenever an event is raised
			_intChangeCount++;

			if (_evntCollectionChanged != null) {

				var args = new CollectionChangeEventIndexedEventArgs<T>(changeAction, intIndex);
				_evntCollectionChanged(this, args);
			}

			// Raised after every event, including Changed and Moving, so bound views are notified
			// even when Count did not change.
			RaisePropertyChanged("Count");
		}

		protected virtual void OnCollectionChanged(CollectionChangeAction changeAction, int intIndex, int intOtherIndex) {
			// Increment the change count whenever an event is raised
			_intChangeCount++;

			if (_evntCollectionChanged != null) {

				var args = new CollectionChangeEventIndexedEventArgs<T>(changeAction, intIndex, intOtherIndex);

				_evntCollectionChanged(this, args);
			}

			RaisePropertyChanged("Count");
		}

		#endregion

		#region [ Event Handlers ]

		/// <summary>
		/// Determines if an event Raised by an item in the collection should actually tell the collection that a change has occurred.
		/// </summary>
		/// <param name="tItem"></param>
		/// <param name="strPropertyName"></param>
		/// <returns></returns>
		protected virtual bool FilterChangedEvent(T tItem, string strPropertyName) {
			// The default accepts every property, so any item change raises Changed.
			return true;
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


		/// <summary>
		/// Senders that are not of type T are ignored. The index is looked up on each call because
		/// moves and removals shift positions, and an instance stored twice reports its first
		/// index. Item changes also increase ChangeCount.
		/// </summary>
		protected void Item_PropertyChanged(object sender, PropertyChangedEventArgs e) {

			T item = sender as T;
			if (item != null && FilterChangedEvent(item, e.PropertyName)) {
				int index = _listItems.IndexOf(item);

				OnCollectionChanged(CollectionChangeAction.Changed, index);
			}

		}

		#endregion

	} //END Class

} //END Namespace
