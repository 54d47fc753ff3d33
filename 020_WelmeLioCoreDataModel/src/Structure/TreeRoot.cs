/*
 * Is the top node of a tree and owns state that every collection below it shares. A flat
 * dictionary maps each registered node's ID to that node, and the default ID resolves to the root
 * itself. A counter makes nested removals raise events only at the outermost level. The root also
 * raises TreeChanged for every collection change and TreeLeafOpening when a child collection is
 * first created. Load re-parents and fills nodes from a flat list of items using their ParentID
 * and Depth.
 */
using WelmeLio.Core.Collections.Tree.Record.Interface;
using WelmeLio.Core.Collections.Constant;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using WelmeLio.Core.Collections.Events;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Data.Model.Structure.Events;
using WelmeLio.Core.Data.Model.Interfaces.StorageTree;

namespace WelmeLio.Core.Data.Model.Structure {
	public abstract class TreeRoot<TID, TItem>
		: TreeLeaf<TID, TItem>
		, ITreeRoot<TID, TItem>
		where TItem : ITreeItem<TID>, INamedItem
	{
		/// <summary>
		/// Nesting level of removals in progress; it rises in _StartRemove and falls in _EndRemove.
		/// </summary>
		private int _intDeleteDepth;
		/// <summary>
		/// Holds every node added through a child collection; the root itself is not stored but is
		/// reached through the default ID.
		/// </summary>
		private readonly Dictionary<TID, TreeLeaf<TID, TItem>> _dictFlatStore = new Dictionary<TID, TreeLeaf<TID, TItem>>();

		public TreeLeaf<TID, TItem> LocateID(TID tID) {
			return _ResolveItemID(tID);
		}

		public TreeLeaf<TID, TItem> LocateItem(TItem tItem) {
			return _ResolveItemID(tItem.ID);
		}

		/// <summary>
		/// Used by TreeLeafCollection.Add(String), and so by EnsurePath and AddNextName, to build
		/// the item for a new name.
		/// </summary>
		public virtual TItem CreateItem(TreeLeaf<TID, TItem> treeLeafParent, String strName) {
			return default(TItem);
		}

		private event TreeChangeEventDelegate<TID, TItem> _eventTreeChanged;
		public event TreeChangeEventDelegate<TID, TItem> TreeChanged {
			add { _eventTreeChanged += value; }
			remove { _eventTreeChanged -= value; }
		}

		private event TreeLeafOpeningEventDelegate<TID, TItem> _eventTreeLeafOpening;
		public event TreeLeafOpeningEventDelegate<TID, TItem> TreeLeafOpening {
			add { _eventTreeLeafOpening += value; }
			remove { _eventTreeLeafOpening -= value; }
		}


		protected TreeRoot(String strRootName)
			: base(null, strRootName) {
		}
		protected TreeRoot(TItem item)
			: base(null, item) {
		}

		/// <summary>
		/// Removes through the parent's collection so the node's descendants and their map entries
		/// go as well.
		/// </summary>
		public void Remove(TItem tItem) {
			TreeLeaf<TID, TItem> branch = _ResolveItemID(tItem.ID);
			if (branch != null)
				branch.Parent.Children.Remove(branch);
		}

		/// <summary>
		/// Nodes are queued first because removing them while enumerating the dictionary would
		/// break the enumeration. A queued node already removed with an ancestor has a null Parent
		/// by the time it is dequeued and is skipped, yet it is still counted.
		/// </summary>
		public int RemoveNot(HashSet<TID> setIds) {
			int intRemoved = 0;

			Queue<TreeLeaf<TID, TItem>> queue = new Queue<TreeLeaf<TID, TItem>>();
			foreach (KeyValuePair<TID, TreeLeaf<TID, TItem>> node in _dictFlatStore) {
				if (setIds.Contains(node.Key) == false) {
					queue.Enqueue(node.Value);
				}
			}

			while (queue.Count > 0) {
				TreeLeaf<TID, TItem> branch = queue.Dequeue();
				if (branch.Parent != null)
					branch.Parent.Children.Remove(branch);
				intRemoved++;
			}

			return intRemoved;
		}

		public void Load(IEnumerable<TItem> enumItems, Action<TItem, TItem> actionUpdate) {
			TreeRoot<TID, TItem> treeRoot = this;

			// Sorting by Depth, with stable ordering, puts parents before their children. The
			// reverse loop detaches deepest nodes first when their current parent ID differs from
			// ParentID, which also drops their subtrees from the map. The forward loop then
			// re-adds each item under its resolved parent and skips items whose parent cannot be
			// found.
			List<TItem> lstSorted = enumItems.OrderBy(i => i.Depth).ToList();

			//... remove, so we can put them back in the correct spote.
			for (int i = lstSorted.Count - 1; i >= 0; i--) {
				TItem tItem = lstSorted[i];
				TreeLeaf<TID, TItem> flItem = _ResolveItemID(tItem.ID);
				if (flItem != null) {
					if (flItem.Parent != null && Object.Equals(flItem.Parent.ID, tItem.ParentID) == false) {
						flItem.Parent.Children.Remove(flItem);
					}
				}
			}

			for (int i = 0; i < lstSorted.Count; i++) {
				TItem tItem = lstSorted[i];

				TreeLeaf<TID, TItem> flItem = _ResolveItemID(tItem.ParentID);
				if (flItem != null) {
					flItem.Children._LoadItem(treeRoot, tItem, actionUpdate);
				}
			}

		}

		/// <summary>
		/// The default ID stands for the root.
		/// </summary>
		internal TreeLeaf<TID, TItem> _ResolveItemID(TID tID) {
			if (Object.Equals(tID, default(TID))) {
				return this;
			}

			return ResolveID(tID);
		}

		internal void _FireLeafOpening(TreeLeaf<TID, TItem> treeLeafOpening, TreeLeafCollection<TID, TItem> leafCollection) {
			if (_eventTreeLeafOpening != null) {
				TreeLeafOpeningEventEventArgs<TID, TItem> arg
					= new TreeLeafOpeningEventEventArgs<TID, TItem>(treeLeafOpening, leafCollection);
				_eventTreeLeafOpening(this, arg);
			}
		}

		/// <summary>
		/// Example: Remove starts at 1 and returns true; its nested Clear goes to 2 and returns
		/// false, then back to 1 returning false; the outer end goes to 0 and returns true.
		/// </summary>
		internal bool _StartRemove() {
			_intDeleteDepth++;
			return (_intDeleteDepth == 1);
		}

		internal bool _EndRemove() {
			_intDeleteDepth--;

			if (_intDeleteDepth < 0)
				throw new ApplicationException("Start and end delete calls uneven.");

			return (_intDeleteDepth == 0);
		}

		internal void _ItemMapAdd(TreeLeaf<TID, TItem> treeLeafItem) {
			_dictFlatStore.Add(treeLeafItem.ID, treeLeafItem);
		}

		internal void _ItemMapRemove(TreeLeaf<TID, TItem> treeLeafItem) {
			_dictFlatStore.Remove(treeLeafItem.ID);
		}

		internal void _FireChangeEvent(CollectionChangeAction changeAction, TreeLeaf<TID, TItem> treeLeafParent, int intIndex) {
			if(_eventTreeChanged != null) {
				_eventTreeChanged(this, new TreeChangeEventEventArgs<TID, TItem>(changeAction, treeLeafParent, intIndex));
			}
		}

		TreeLeaf<TID, TItem> ResolveID(TID tID) {
			TreeLeaf<TID, TItem> tleaf = null;
			_dictFlatStore.TryGetValue(tID, out tleaf);
			return tleaf;
		}
	} //class
}
