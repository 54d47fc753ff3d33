/*
 * Walks every descendant of a start node in depth-first pre-order, where each node comes before
 * its children, and leaves the start node itself out. The walk is driven one step at a time by
 * MoveNext. An explicit stack of parents, paired with a stack of child positions, replaces
 * recursion. Reading each visited node's Children creates that node's child collection on first
 * use, which raises the root's leaf-opening event along the way.
 */
using WelmeLio.Core.Collections.Tree.Record.Interface;
using WelmeLio.Core.Collections.Interfaces;
using System;
using System.Collections;
using System.Collections.Generic;

using WelmeLio.Core.Data.Model.Interfaces.StorageTree;

namespace WelmeLio.Core.Data.Model.Structure.Extras {
	public class TreeLeafEnumerator<TID, TItem>
		: IEnumerator<TreeLeaf<TID, TItem>>
		where TItem : ITreeItem<TID>, INamedItem {
		readonly TreeLeaf<TID, TItem> _nodeRoot;
		int _intIndex;

		TreeLeaf<TID, TItem> _leafParent;
		TreeLeaf<TID, TItem> _leafCurrent;
		TreeLeaf<TID, TItem> _itemCurrent;

		/// <summary>
		/// Kept in step with _stkPosition: each push or pop on one is matched on the other, so a
		/// popped parent gets back the index of the child it descended into.
		/// </summary>
		readonly Stack<TreeLeaf<TID, TItem>> _stkParents = new Stack<TreeLeaf<TID, TItem>>();
		readonly Stack<int> _stkPosition = new Stack<int>();

		public TreeLeafEnumerator(TreeLeaf<TID, TItem> nodeRoot) {
			_nodeRoot = nodeRoot;

			_leafParent = _nodeRoot;
		}

		public void Dispose() {
		}

		public TreeLeaf<TID, TItem> SourceNode {
			get { return _nodeRoot; }
		}

		public TreeLeaf<TID, TItem> Current {
			get { return _itemCurrent; }
		}

		object IEnumerator.Current {
			get { return _itemCurrent; }
		}

		/// <summary>
		/// Example: start node with children A (which has child A1) and B gives A, then A1, then B,
		/// then false.
		/// </summary>
		public bool MoveNext() {
			_itemCurrent = null;
			while (_leafParent != null) {
				if (_intIndex < _leafParent.Children.Count) {
					_leafCurrent = _leafParent.Children[_intIndex];
					_itemCurrent = _leafCurrent;

					if (_leafCurrent.Children.Count > 0) {
						// Push.
						_stkParents.Push(_leafParent);
						_stkPosition.Push(_intIndex);

						// Restart.
						_leafParent = _leafCurrent;
						// Set to -1 because the shared increment below turns it into 0, so the
						// next call starts at the new parent's first child.
						_intIndex = -1;
					} //if()...

					_intIndex++;
					break;
				}
				else {
					if (_stkParents.Count > 0) {
						// Pop.
						_leafParent = _stkParents.Pop();
						// Resumes at the sibling after the child that was descended into.
						_intIndex = _stkPosition.Pop() + 1;
					}
					else {
						// Finish.
						_leafParent = null;
						// With _leafParent null the loop never runs again, so later calls return
						// false until Reset.
						_intIndex = 0;
					} //if...
				} // if...else
			} //while...

			return (_itemCurrent != null);
		} //MoveNext()

		public void Reset() {
			_intIndex = 0;

			_leafParent = _nodeRoot;
			_itemCurrent = null;

			_stkParents.Clear();
			_stkPosition.Clear();
		} //Reset()
	} //class
}
