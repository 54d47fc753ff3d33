/*
 * Holds one node's children as a list kept sorted by name, compared ordinally and
 * case-insensitively, so name lookups are binary searches. _FindLocation returns a found index, or
 * the bitwise complement of the insertion point when the name is absent. Adding a node registers
 * it in the root's flat ID map and raises this collection's event and the root's TreeChanged
 * event. Removing a node first clears its subtree, and the removal is bracketed by the root's
 * start and end remove calls, so only the outermost removal raises Removing and Removed. A rename
 * reported by an item moves its node to keep the order.
 */
using WelmeLio.Core.Collections.Tree.Record.Interface;
using WelmeLio.Core.Collections.Constant;
using System;
using System.Collections;
using System.Collections.Generic;

using WelmeLio.Core.Collections.Events;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Data.Model.Structure.Events;
using WelmeLio.Core.Data.Model.Interfaces.StorageTree;

namespace WelmeLio.Core.Data.Model.Structure {
	public class TreeLeafCollection<TID, TItem>
		: IObservableCollectionIndexed<TreeLeaf<TID, TItem>>
		where TItem : ITreeItem<TID>, INamedItem
	{
		readonly TreeLeaf<TID, TItem> _tlOwner;
		/// <summary>
		/// Holds TreeLeaf objects only. Because every add first looks up the name, no two entries
		/// share a name when case is ignored.
		/// </summary>
		readonly ArrayList _lstItems = new ArrayList();

		private bool _bRenaming = false;

		internal TreeLeafCollection(TreeLeaf<TID, TItem> flOwner) {
			_tlOwner = flOwner;
		}
		internal TreeLeaf<TID, TItem> Owner {
			get { return _tlOwner; }
		}

		public int Count {
			get { return _lstItems.Count; }
		}

		public TreeLeaf<TID, TItem> this[int intIndex] {
			get { return (TreeLeaf<TID, TItem>)_lstItems[intIndex]; }
		}

		public TreeLeaf<TID, TItem> Add(TItem tItem, Action<TItem, TItem> actionUpdate) {
			TreeLeaf<TID, TItem> flNew;

			// Example: names "a", "c" and new "b": the search returns ~1 (-2), and ~(-2) = 1 is
			// the insert point. A name that is already present inserts nothing, raises no event
			// and hands the new and existing items to actionUpdate.
			int intIndex = _FindLocation(tItem.Name);
			if (intIndex < 0) {
				TreeRoot<TID, TItem> treeRoot = _tlOwner._GetRootItem();

				// Depth counts levels below the root, so a direct child of the root gets 0.
				tItem.Depth = _tlOwner.GetDepth(false);
				flNew = new TreeLeaf<TID, TItem>(this, tItem);
				_lstItems.Insert(~intIndex, flNew);

				// The map is keyed by the item's ID; Dictionary.Add throws if that ID is already
				// registered.
				treeRoot._ItemMapAdd(flNew);

				OnCollectionChanged(treeRoot, CollectionChangeAction.Added, ~intIndex);
			}
			else {
				flNew = (TreeLeaf<TID, TItem>)_lstItems[intIndex];

				// Lets update that file.
				if(actionUpdate != null)
					actionUpdate(tItem, flNew.Item);
			} //if...else

			return flNew;
		}

		/// <summary>
		/// Like Add, this sets Depth on the new items.
		/// </summary>
		public void AddRange(IEnumerable<TItem> enumFill, Action<TItem, TItem> actionUpdate) {
			TreeLeaf<TID, TItem> flNew;
			int intIndex;

			// The root is resolved once for the whole batch; each inserted item raises its own
			// Added event with its index at the time of insertion.
			TreeRoot<TID, TItem> treeRoot = _tlOwner._GetRootItem();
			foreach (TItem tItem in enumFill) {
				intIndex = _FindLocation(tItem.Name);
				if (intIndex < 0) {
					tItem.Depth = _tlOwner.GetDepth(false);
					flNew = new TreeLeaf<TID, TItem>(this, tItem);
					_lstItems.Insert(~intIndex, flNew);

					treeRoot._ItemMapAdd(flNew);

					OnCollectionChanged(treeRoot, CollectionChangeAction.Added, ~intIndex);
				}
				else {
					flNew = (TreeLeaf<TID, TItem>)_lstItems[intIndex];

					// Lets update that file.
					if(actionUpdate != null)
						actionUpdate(tItem, flNew.Item);
				} //if...else
			} //foreach...
		}

		/// <summary>
		/// Tries the name as given, then "name 2", "name 3" and so on until it is unused.
		/// </summary>
		public TreeLeaf<TID, TItem> AddNextName(String strName) {
			return Add(_FindNextName(strName, true));
		}

		public TreeLeaf<TID, TItem> Add(String strName) {
			TreeLeaf<TID, TItem> flNew;

			int intIndex = _FindLocation(strName);
			if (intIndex < 0) {
				TreeRoot<TID, TItem> treeRoot = _tlOwner._GetRootItem();

				// The item comes from the root's CreateItem, so the concrete root decides how a
				// name-only child is built.
				TItem tItem = treeRoot.CreateItem(_tlOwner, strName);
				tItem.Depth = _tlOwner.GetDepth(false);
				flNew = new TreeLeaf<TID, TItem>(this, tItem);
				_lstItems.Insert(~intIndex, flNew);

				treeRoot._ItemMapAdd(flNew);

				OnCollectionChanged(treeRoot, CollectionChangeAction.Added, ~intIndex);
			}
			else {
				flNew = (TreeLeaf<TID, TItem>)_lstItems[intIndex];
			} //if...else

			return flNew;
		}

		/// <summary>
		/// Removes by the node's name, which is the key the list is sorted on.
		/// </summary>
		public void Remove(TreeLeaf<TID, TItem> flDelete) {
			Remove(flDelete.Name);
		}


		/// <summary>
		/// The order matters. Descendants are cleared first so their map entries go too. The map
		/// entry is removed before _Unlink, which would reset the ID. The nested Clear shares the
		/// root's remove counter, so it raises no events of its own.
		/// </summary>
		public void Remove(String strName) {
			int intIndex = IndexOf(strName);
			if (intIndex != -1) {
				TreeRoot<TID, TItem> treeRoot = _tlOwner._GetRootItem();

				TreeLeaf<TID, TItem> flLocal = (TreeLeaf<TID, TItem>) _lstItems[intIndex];

				if (treeRoot._StartRemove()) {
					OnCollectionChanged(treeRoot, CollectionChangeAction.Removing, intIndex);
				}

				//... remove children of this flat list item...
				flLocal.Children.Clear();

				treeRoot._ItemMapRemove(flLocal);
				flLocal._Unlink();

				//... remove this item...
				_lstItems.RemoveAt(intIndex);

				if (treeRoot._EndRemove()) {
					OnCollectionChanged(treeRoot, CollectionChangeAction.Removed, intIndex);
				}
			} //if...
		}

		/// <summary>
		/// An empty collection returns early with no events; otherwise Reseting and Reset are
		/// raised with index -1, and only when this clear is the outermost removal.
		/// </summary>
		public void Clear() {
			if (_lstItems.Count == 0)
				return;

			TreeRoot<TID, TItem> treeRoot = _tlOwner._GetRootItem();

			if (treeRoot._StartRemove()) {
				OnCollectionChanged(treeRoot, CollectionChangeAction.Reseting, -1);
			}

			foreach (TreeLeaf<TID, TItem> flItem in _lstItems) {
				flItem.Children.Clear();

				treeRoot._ItemMapRemove(flItem);
				flItem._Unlink();
			}

			 _lstItems.Clear();

			if (treeRoot._EndRemove()) {
				OnCollectionChanged(treeRoot, CollectionChangeAction.Reset, -1);
			}
		}

		public TreeLeaf<TID, TItem> Find(String strName) {
			int intIndex = _FindLocation(strName);
			if (intIndex >= 0)
				return (TreeLeaf<TID, TItem>)_lstItems[intIndex];

			return null;
		}

		public bool Contains(String strName) {
			return (IndexOf(strName) != -1);
		}

		/// <summary>
		/// Converts a miss from _FindLocation, which is any negative complement, into -1.
		/// </summary>
		public int IndexOf(String strName) {
			int intIndex = _FindLocation(strName);

			if (intIndex >= 0)
				return intIndex;

			return -1;
		}

		/// <summary>
		/// IEnumerable method.
		/// </summary>
		public IEnumerator<TreeLeaf<TID, TItem>> GetEnumerator() {
			IEnumerator enumSource = _lstItems.GetEnumerator();
			while (enumSource.MoveNext()) {
				TreeLeaf<TID, TItem> leaf = (TreeLeaf<TID, TItem>)enumSource.Current;
				yield return leaf;
			}
		} //GetEnumerator()

		IEnumerator IEnumerable.GetEnumerator() {
			return _lstItems.GetEnumerator();
		}


		private event CollectionChangeEventIndexedDelegate<TreeLeaf<TID, TItem>> _evntCollectionChanged;
		/// <summary>
		///   Raised when the collection is changed.
		/// </summary>
		public event CollectionChangeEventIndexedDelegate<TreeLeaf<TID, TItem>> CollectionChanged {
			add { _evntCollectionChanged += value; }
			remove { _evntCollectionChanged -= value; }
		}
		/// <summary>
		///   Raises the CollectionChanged event.
		/// </summary>
		/// <param name="changeAction">The change action for the event.</param>
		protected virtual void OnCollectionChanged(TreeRoot<TID, TItem> treeRoot, CollectionChangeAction changeAction, int intIndex) {
			if (_evntCollectionChanged != null) {
				CollectionChangeEventIndexedEventArgs<TreeLeaf<TID, TItem>> evntArgs
					= new CollectionChangeEventIndexedEventArgs<TreeLeaf<TID, TItem>>(changeAction, intIndex);
				_evntCollectionChanged(this, evntArgs);
			}

			treeRoot._FireChangeEvent(changeAction, _tlOwner, intIndex);
		}

		/// <summary>
		/// The root's event receives only intIndex; intIndexOther reaches this collection's own
		/// subscribers alone.
		/// </summary>
		protected virtual void OnCollectionChanged(TreeRoot<TID, TItem> treeRoot, CollectionChangeAction changeAction, int intIndex, int intIndexOther) {
			if (_evntCollectionChanged != null) {
				CollectionChangeEventIndexedEventArgs<TreeLeaf<TID, TItem>> evntArgs
					= new CollectionChangeEventIndexedEventArgs<TreeLeaf<TID, TItem>>(changeAction, intIndex, intIndexOther);
				_evntCollectionChanged(this, evntArgs);
			}

			treeRoot._FireChangeEvent(changeAction, _tlOwner, intIndex);
		}

		private class ItemNameComparer : IComparer {
			public ItemNameComparer() {
			}

			/// <summary>
			/// The comparer is used only by _FindLocation, so x is a stored node and y is the
			/// searched name.
			/// </summary>
			public int Compare(Object x, Object y) {
				TreeLeaf<TID, TItem> flItemX = x as TreeLeaf<TID, TItem>;
				String strNameY = y as String;

				return String.Compare(flItemX.Name, strNameY, StringComparison.OrdinalIgnoreCase);
			} //Compare()
		} //class

		/// <summary>
		/// Does the same work as Add(TItem) but raises no change events; TreeRoot.Load uses it
		/// while rebuilding the tree.
		/// </summary>
		public TreeLeaf<TID, TItem> _LoadItem(TreeRoot<TID, TItem> treeRoot, TItem tItem, Action<TItem, TItem> actionUpdate) {
			TreeLeaf<TID, TItem> flNew;

			int intIndex = _FindLocation(tItem.Name);
			if (intIndex < 0) {
				tItem.Depth = _tlOwner.GetDepth(false);
				flNew = new TreeLeaf<TID, TItem>(this, tItem);
				_lstItems.Insert(~intIndex, flNew);

				treeRoot._ItemMapAdd(flNew);
			}
			else {
				flNew = (TreeLeaf<TID, TItem>)_lstItems[intIndex];

				// Lets update that file.
				if (actionUpdate != null)
					actionUpdate(tItem, flNew.Item);
			} //if...else

			return flNew;
		}

		/// <summary>
		/// Returns immediately while a rename in this collection is in progress, so a nested update
		/// raised during the move does nothing.
		/// </summary>
		internal void _UpdateItem(TreeLeaf<TID, TItem> flChanged, TItem tItem, bool bRename) {
			if (_bRenaming)
				return;

			TreeRoot<TID, TItem> treeRoot = _tlOwner._GetRootItem();

			int intLocation = _FindLocation(tItem.Name);

			int intOldLocation;

			if (bRename) {
				// We should be setting this flag all over the place. I don't trust the callers enough.
				// At the least, this is a sanity check to prove that this is being called as expected.
				// The likelyhood of recursion is low enough, that figuring it out now, is better than
				// having hard to figure out a problem later.
				try {
					_bRenaming = true;

					// A name already present on another node, including the same name in other
					// case, is rejected before anything moves.
					if (intLocation >= 0 && _lstItems[intLocation] != flChanged)
						throw new ArgumentOutOfRangeException("The name '" + tItem + "' already exists in this folder.");

					// flChanged.Name still holds the old name here, so this finds the node's
					// current slot.
					intOldLocation = _FindLocation(flChanged.Name);

					OnCollectionChanged(treeRoot, CollectionChangeAction.Moving, intOldLocation);

					_lstItems.RemoveAt(intOldLocation);

					flChanged.Name = tItem.Name;

					// Example: [a, b, c, d], renaming b (slot 1) to "cc": the search gives ~3, so
					// 3; after removal the list is [a, c, d]; 3 > 1 gives 2; the insert yields [a,
					// c, cc, d]. A case-only rename finds its own slot and goes back in place.
					if (intLocation < 0)
						intLocation = ~intLocation;
					if (intLocation > intOldLocation)
						intLocation--;

					_lstItems.Insert(intLocation, flChanged);

					OnCollectionChanged(treeRoot, CollectionChangeAction.Moved, intLocation, intOldLocation);
				}
				finally {
					_bRenaming = false;
				}
			} //if(bRename)...

			// Raised for every update, renamed or not, with the node's current index.
			OnCollectionChanged(treeRoot, CollectionChangeAction.Changed, intLocation);
		}

		internal void _LeafOpening() {
			_tlOwner._GetRootItem()._FireLeafOpening(_tlOwner, this);
		}

		private int _FindLocation(String strName) {
			return _lstItems.BinarySearch(strName, new ItemNameComparer());
		}

		/// <summary>
		/// With bTryOrigional false the first candidate is "name 1" and the bare name is never
		/// used.
		/// </summary>
		private String _FindNextName(String strName, bool bTryOrigional) {
			String strLocal;
			int intNextName;

			if (bTryOrigional) {
				intNextName = 2;
				strLocal = strName;
			}
			else {
				intNextName = 1;
				strLocal = strName + " " + (intNextName++);
			}

			while (Contains(strLocal)) {
				strLocal = strName + " " + (intNextName++);
			}

			return strLocal;
		}
	} //class
}
