/*
 * Enumerates every node below a root node depth-first, in pre-order, without yielding the root. A
 * parent stack and a position stack record where to resume after a branch ends. Unlike the element
 * walk, every branch is entered and no close entries are produced.
 */
using System.Collections;
using System.Collections.Generic;
using WelmeLio.Core.WEB.Markup.HTML.Document.Interface;

namespace WelmeLio.Core.WEB.Markup.HTML.Document.Navigation
	{
	public class NodeEnumerator : IEnumerator<IHTMLNode>
		{
		#region Member Data

		private readonly HTMLNode _nodeRoot;
		private int _intIndex;
		private readonly Stack<IHTMLNode> _stkParents = new Stack<IHTMLNode>();
		private readonly Stack<int> _stkPosition = new Stack<int>();
		private IHTMLNode _nodeCurrent;
		private IHTMLNode _nodeParent;

		#endregion

		public NodeEnumerator(HTMLNode nodeRoot)
			{
			_nodeRoot = nodeRoot;
			_nodeParent = _nodeRoot;
			}

		public void Dispose()
			{
			}

		public IHTMLNode SourceNode
			{
			get { return _nodeRoot; }
			}

		public IHTMLNode Current
			{
			get { return _nodeCurrent; }
			}

		object IEnumerator.Current
			{
			get { return _nodeCurrent; }
			}

		public bool MoveNext()
			{
			// Loops because climbing back to a parent yields nothing; it continues until a node is
			// found or the walk ends.
			while (_nodeParent != null)
				{
				if (_intIndex < _nodeParent.ChildCount)
					{
					_nodeCurrent = _nodeParent.Children[_intIndex];
					if (_nodeCurrent.IsBranch)
						{
						_stkParents.Push(_nodeParent);
						_stkPosition.Push(_intIndex);
						_nodeParent = _nodeCurrent;
						// With children, the increment below lands on index 0; a childless branch
						// lands on 1 and is left on the next call.
						_intIndex = _nodeCurrent.HasChildren ? -1 : 0;
						}
					
					_intIndex++;
					return true;
					}
				else if (_stkParents.Count > 0)
					{
					_nodeParent = _stkParents.Pop();
					// Resumes just after the branch that was finished.
					_intIndex = _stkPosition.Pop() + 1;
					}
				else
					{
					_nodeParent = null;
					_intIndex = 0;
					}
				}

			// Current is null once the walk is exhausted.
			_nodeCurrent = null;
			return false;
			}

		public void Reset()
			{
			_intIndex = 0;
			_nodeParent = _nodeRoot;
			_nodeCurrent = null;
			_stkParents.Clear();
			_stkPosition.Clear();
			}
		}
	}
