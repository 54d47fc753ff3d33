/*
 * Walks every node below a starting leaf depth-first, giving each parent before its children, and
 * never gives the starting leaf itself. Two stacks move in step: one holds the ancestors still
 * being walked and the other the child index reached in each. Together they let the walk resume at
 * the right sibling once a subtree is done.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace WelmeLio.Core.MVVM.ViewModelTree.Extras
{
	public class BoundTreeLeafEnumerator<TModel> : IEnumerator<BoundTreeLeaf<TModel>> where
		TModel : Collections.Interfaces.INamedItem
	{
		private readonly BoundTreeLeaf<TModel> _nodeRoot;
		private readonly Stack<BoundTreeLeaf<TModel>> _stkParents = new Stack<BoundTreeLeaf<TModel>>();
		private readonly Stack<Int32> _stkPosition = new Stack<Int32>();

		private BoundTreeLeaf<TModel> _leafParent;
		private BoundTreeLeaf<TModel> _leafCurrent;
		private BoundTreeLeaf<TModel> _itemCurrent;
		private Int32 _intIndex;

		public BoundTreeLeafEnumerator(BoundTreeLeaf<TModel> nodeRoot)
		{
			_nodeRoot = nodeRoot;
			_leafParent = _nodeRoot;
		}
		public void Dispose() { }
		public BoundTreeLeaf<TModel> SourceNode => _nodeRoot;
		public BoundTreeLeaf<TModel> Current => _itemCurrent;

		Object IEnumerator.Current => _itemCurrent;

		/// <summary>
		/// Example: a root with children A (which has child A1) and B gives A, A1, B, then false.
		/// After the end _leafParent stays null, so later calls keep returning false.
		/// </summary>
		public Boolean MoveNext()
		{
			_itemCurrent = default;
			while (_leafParent != default)
			{
				if (_intIndex < _leafParent.Children.Count)
				{
					_leafCurrent = _leafParent.Children[_intIndex];
					_itemCurrent = _leafCurrent;
					if (_leafCurrent.Children.Count > 0)
					{
						_stkParents.Push(_leafParent);
						_stkPosition.Push(_intIndex);
						_leafParent = _leafCurrent;
						// Set to -1 so that the increment below lands on the first child of the
						// new parent.
						_intIndex = -1;
					}

					_intIndex++;
					break;
				}
				else if (_stkParents.Count > 0)
				{
					_leafParent = _stkParents.Pop();
					_intIndex = _stkPosition.Pop() + 1;
				}
				else
				{
					_leafParent = default;
					_intIndex = 0;
				}
			}
			return _itemCurrent != default;
		}

		public void Reset()
		{
			_intIndex = 0;
			_leafParent = _nodeRoot;
			_itemCurrent = default;
			_stkParents.Clear();
			_stkPosition.Clear();
		}
	}
}
