/*
 * Walks the subtree below a root node depth-first, yielding each node's element in document order.
 * After a branch's children it yields a close element: the node's stored CloseElement, or one
 * built with CreateClose. Two parallel stacks save the parent and the child position to resume at.
 * The root's own element is not yielded.
 */
using System.Collections;
using System.Collections.Generic;
using WelmeLio.Core.WEB.Markup.HTML.Common;
using WelmeLio.Core.WEB.Markup.HTML.Document.Interface;
using WelmeLio.Core.WEB.Markup.HTML.Elements;

namespace WelmeLio.Core.WEB.Markup.HTML.Document.Navigation
	{
	public class ElementEnumerator : IEnumerator<HTMLElement>
		{
		private readonly HTMLNode _nodeRoot;
		private int _intIndex;
		private readonly Stack<IHTMLNode> _stkParents = new Stack<IHTMLNode>();
		private readonly Stack<int> _stkPosition = new Stack<int>();
		private IHTMLNode _nodeParent;
		private IHTMLNode _nodeCurrent;
		private HTMLElement _elementCurrent;

		public ElementEnumerator(HTMLNode nodeRoot)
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

		public HTMLElement Current
			{
			get { return _elementCurrent; }
			}		

		object IEnumerator.Current
			{
			get { return _elementCurrent; }
			}

		public bool MoveNext()
			{
			_elementCurrent = null;

			if (_nodeParent != null)
				{
				if (_intIndex < _nodeParent.ChildCount)
					{
					_nodeCurrent = _nodeParent.Children[_intIndex];
					_elementCurrent = _nodeCurrent.Element;
					// Only branches whose tag has a closing form are entered; other nodes are
					// yielded without their children.
					if (_nodeCurrent.IsBranch && TagFormat.HasClose(_elementCurrent.NameID))
						{
						_stkParents.Push(_nodeParent);
						_stkPosition.Push(_intIndex);
						_nodeParent = _nodeCurrent;
						// The increment below moves a parent with children to index 0. A childless
						// branch lands at 1, so the next call emits its close at once.
						_intIndex = _nodeCurrent.HasChildren ? -1 : 0;
						}

					_intIndex++;
					}
				else if (_stkParents.Count > 0)
					{
					// Return close
					HTMLElementOpen elementOpen = _nodeParent.BranchElement;
					// The close comes from the branch's open element, so a close is produced only
					// when one exists.
					if (elementOpen != null)
						{
						_elementCurrent = _nodeParent.CloseElement;
						if (_elementCurrent == null)
							_elementCurrent = elementOpen.CreateClose();
						}

					_nodeParent = _stkParents.Pop();
					// Resumes in the parent just after the branch that was closed.
					_intIndex = _stkPosition.Pop() + 1;
					}
				else
					{
					// The walk has finished; later calls keep returning false until Reset.
					_nodeParent = null;
					_intIndex = 0;
					}
				}

			return _elementCurrent != null;
			}

		public void Reset()
			{
			_intIndex = 0;
			_nodeParent = _nodeRoot;
			_elementCurrent = null;
			_stkParents.Clear();
			_stkPosition.Clear();
			}
		}
	}
