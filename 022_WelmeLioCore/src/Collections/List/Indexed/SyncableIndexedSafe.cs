/*
 * Keeps a thread-guarded ordered list: reads and edits take the same private lock, and enumeration
 * hands out a copy taken under that lock. While CollectionChanged handlers run, the lock is
 * released so other threads can read and handlers cannot block on it. During that window the
 * _bInEdit flag marks the edit as still in progress. Any edit attempted then, from another thread
 * or from a handler, throws SynchronizationLockException instead of changing the list mid-edit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using WelmeLio.Core.Collections.Events;
using WelmeLio.Core.Collections.Interfaces;

using WelmeLio.Core.Collections.Constant;

namespace WelmeLio.Core.Collections.List.Indexed {
	public class SyncableIndexedSafe<T> : ISyncableCollectionIndexed<T> {

		#region [ Declarations ]

		public event CollectionChangeEventIndexedDelegate<T> CollectionChanged {
			// Subscription changes use the same lock, so they cannot interleave with the capture
			// of the handler list in OnCollectionChanged.
			add { lock (_syncLock) { _evntCollectionChanged += value; } }
			remove { lock (_syncLock) { _evntCollectionChanged -= value; } }
		}

		private readonly List<T> _listItems;
		/// <summary>
		/// Indicates how many changes have occurred since it last was reset
		/// </summary>
		private int _intChangeCount;

		/// <summary>
		/// Set from the start of an edit until its finally block. Because the lock is dropped while
		/// handlers run, this flag, not the lock, is what blocks a second edit.
		/// </summary>
		private bool _bInEdit;

		/// <summary>
		/// Local event container
		/// </summary>
		private event CollectionChangeEventIndexedDelegate<T> _evntCollectionChanged;

		private readonly object _syncLock = new object();
		#endregion

		#region [ Constructor(s) ]

		public SyncableIndexedSafe() {
			_listItems = new List<T>();
		}

		public SyncableIndexedSafe(IEnumerable<T> enumItems) {
			_listItems = new List<T>(enumItems);
		}

		#endregion

		#region [ Property Implentation ]

		public int Count {
			get { lock (_syncLock) { return _listItems.Count; } }
		}

		public int ChangeCount {
			get { lock (_syncLock) { return _intChangeCount; } }
		}

		public T this[int intIndex] {
			get {
				lock (_syncLock) {
					return _listItems[intIndex];
				}
			}
		}

		#endregion

		#region [ Enumerator Functions ]

		/// <summary>
		/// Enumerates a copy, so later edits do not disturb an enumeration in progress and the lock
		/// is not held while the caller iterates.
		/// </summary>
		public IEnumerator<T> GetEnumerator() {
			lock (_syncLock) {
				return _listItems.ToList().GetEnumerator();
			}
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			lock (_syncLock) {
				return _listItems.ToList().GetEnumerator();
			}
		}

		#endregion

		#region [ Indexed Read/Write ]

		public int Add(T tItem) {
			lock (_syncLock) {
				// Checked inside the lock because another thread can take the lock while the
				// current edit's handlers run.
				if (_bInEdit) { throw new SynchronizationLockException("Collection being modified"); }

				// The finally clears the flag even when the list or a handler throws, so one
				// failed edit does not block later ones.
				try {
					_bInEdit = true;

					int intIndex = _listItems.Count;

					_listItems.Add(tItem);

					OnCollectionChanged(CollectionChangeAction.Added, intIndex);

					return intIndex;
				}
				finally { _bInEdit = false; }
			}
		}

		public void Insert(int intIndex, T tItem) {
			lock (_syncLock) {
				if (_bInEdit) { throw new SynchronizationLockException("Collection being modified"); }

				try {
					_bInEdit = true;

					_listItems.Insert(intIndex, tItem);

					OnCollectionChanged(CollectionChangeAction.Added, intIndex);
				}
				finally { _bInEdit = false; }
			}
		}

		public bool Remove(T tItem) {
			lock (_syncLock) {
				if (_bInEdit) { throw new SynchronizationLockException("Collection being modified"); }

				try {
					_bInEdit = true;

					// The removal is done inline rather than through RemoveAt, which would find
					// _bInEdit set and throw.
					int intIndex = _listItems.IndexOf(tItem);

					if (intIndex != -1) {
						// Signal that it is being removed
						OnCollectionChanged(CollectionChangeAction.Removing, intIndex);

						_listItems.RemoveAt(intIndex);

						// Signal that it has been removed
						OnCollectionChanged(CollectionChangeAction.Removed, intIndex);

						return true;
					}
				}
				finally { _bInEdit = false; }

				return false;
			}
		}

		public void RemoveAt(int intIndex) {
			lock (_syncLock) {
				if (_bInEdit) { throw new SynchronizationLockException("Collection being modified"); }

				try {
					_bInEdit = true;
					// Reads the index only so that an out-of-range value throws
					// ArgumentOutOfRangeException before the Removing event is raised.
					_ = _listItems[intIndex];

					// Signal that it is being removed
					OnCollectionChanged(CollectionChangeAction.Removing, intIndex);

					_listItems.RemoveAt(intIndex);

					// Signal that it has been removed
					OnCollectionChanged(CollectionChangeAction.Removed, intIndex);
				}
				finally { _bInEdit = false; }
			}
		}

		public bool Clear() {
			lock (_syncLock) {
				// An empty list returns false before the edit check, so this call does not throw
				// even while another edit is in progress.
				if (_listItems.Count == 0) { return false; }

				if (_bInEdit) { throw new SynchronizationLockException("Collection being modified"); }

				try {
					_bInEdit = true;
					// Signal that it is being removed
					OnCollectionChanged(CollectionChangeAction.Reseting, intIndex: -1);

					_listItems.Clear();

					// Signal that it has been removed
					OnCollectionChanged(CollectionChangeAction.Reset, intIndex: -1);
				}
				finally { _bInEdit = false; }

				return true;
			}
		}

		public int IndexOf(T tItem) {
			lock (_syncLock) {
				return _listItems.IndexOf(tItem);
			}
		}

		public bool Contains(T tItem) {
			lock (_syncLock) {
				return _listItems.Contains(tItem);
			}
		}

		#endregion

		#region [ Event Declarations ]

		/// <summary>
		/// Must be called with _syncLock held, since it exits and re-enters that lock, and
		/// Monitor.Exit throws SynchronizationLockException if the calling thread does not own it.
		/// The handler list is captured and the count increased under the lock. The lock is then
		/// released only for the invocation and reacquired in finally, so the caller's lock block
		/// still ends holding it.
		/// </summary>
		protected virtual void OnCollectionChanged(CollectionChangeAction changeAction, int intIndex) {
			CollectionChangeEventIndexedDelegate<T> evnt = _evntCollectionChanged;
			_intChangeCount++;

			if (evnt != null) {
				try {
					var args = new CollectionChangeEventIndexedEventArgs<T>(changeAction, intIndex);
					Monitor.Exit(_syncLock);
					evnt.Invoke(this, args);
				}
				finally { Monitor.Enter(_syncLock); }
			}
		}

		protected virtual void OnCollectionChanged(CollectionChangeAction changeAction, int intIndex, int intOtherIndex) {
			CollectionChangeEventIndexedDelegate<T> evnt = _evntCollectionChanged;
			_intChangeCount++;

			if (evnt != null) {
				try {
					var args = new CollectionChangeEventIndexedEventArgs<T>(changeAction, intIndex, intOtherIndex);
					Monitor.Exit(_syncLock);
					evnt.Invoke(this, args);
				}
				finally { Monitor.Enter(_syncLock); }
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
