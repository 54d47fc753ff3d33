/*
 * A node that stands in for another node in a second collection. Every structural, navigation and
 * content member is forwarded to the hosted node. Only ownership is kept locally, so Parent and
 * Owner reflect where the guest was placed. Ownership changes come through the internal interface
 * used by HTMLNodeCollection.
 */
using System;
using System.Collections.Generic;
using WelmeLio.Core.WEB.Markup.HTML.Constant;
using WelmeLio.Core.WEB.Markup.HTML.Document.Interface;
using WelmeLio.Core.WEB.Markup.HTML.Elements;

namespace WelmeLio.Core.WEB.Markup.HTML.Document.Navigation
	{
	public class HTMLNodeGuest : IHTMLNode, IHTMLNode_Int
		{
		#region Member Data

		private readonly IHTMLNode _htmlNodeHosted;
		private HTMLNodeCollection _nodeCollectionOwner;

		#endregion

		internal HTMLNodeGuest(IHTMLNode htmlNodeHosted)
			{
			_htmlNodeHosted = htmlNodeHosted;
			}

		#region IHTMLNodeInfo Interface

		/// <summary>
		/// Derived from the guest's own collection; null while detached.
		/// </summary>
		public IHTMLNode Parent
			{
			get
				{
				if (_nodeCollectionOwner == null)
					return null;

				return _nodeCollectionOwner.Owner;
				}
			}

		public HTMLNodeCollection Owner
			{
			get { return this._nodeCollectionOwner; }
			}

		/// <summary>
		/// This is the hosted node's collection, so children added through the guest change the
		/// hosted node.
		/// </summary>
		public HTMLNodeCollection Children
			{
			get { return _htmlNodeHosted.Children; }
			}

		public HTMLElement Element
			{
			get { return _htmlNodeHosted.Element; }
			}

		public HTMLElementOpen OpenElement
			{
			get { return _htmlNodeHosted.OpenElement; }
			}

		public HTMLElementOpen BranchElement
			{
			get { return _htmlNodeHosted.BranchElement; }
			}

		public HTMLElementClose CloseElement
			{
			get { return _htmlNodeHosted.CloseElement; }
			// Writes through to the hosted node.
			set { _htmlNodeHosted.CloseElement = value; }
			}

		/// <summary>
		/// Depth and Path are whatever the hosted node reports; they are not computed from the
		/// guest's own position.
		/// </summary>
		public int Depth
			{
			get { return _htmlNodeHosted.Depth; }
			}

		public string Path
			{
			get { return _htmlNodeHosted.Path; }
			}

		public bool IsBranch
			{
			get { return _htmlNodeHosted.IsBranch; }
			}

		public int ContentSize
			{
			get { return _htmlNodeHosted.ContentSize; }
			}

		public int ChildCount
			{
			get { return _htmlNodeHosted.ChildCount; }
			}

		public bool HasChildren
			{
			get { return _htmlNodeHosted.HasChildren; }
			}

		#endregion
		#region HTML API Interface
		#region Nav Interface

		public string GetPath()
			{
			return _htmlNodeHosted.GetPath();
			}

		public IHTMLNode GotoPath(string strPath)
			{
			return _htmlNodeHosted.GotoPath(strPath);
			}

		public IHTMLNode AddPath(string strPath)
			{
			return _htmlNodeHosted.AddPath(strPath);
			}

		public IHTMLNode PathFind(Func<IHTMLNode, bool> funcFilter, bool bIncludeThis)
			{
			return _htmlNodeHosted.PathFind(funcFilter, bIncludeThis);
			}

		public IEnumerable<IHTMLNode> PathIterate(bool bIncludeThis)
			{
			return _htmlNodeHosted.PathIterate(bIncludeThis);
			}

		public IEnumerable<IHTMLNode> PathIterate(Func<IHTMLNode, bool> funcFilter, bool bIncludeThis)
			{
			return _htmlNodeHosted.PathIterate(funcFilter, bIncludeThis);
			}

		public HTMLNodeIterator CreateIterator()
			{
			return _htmlNodeHosted.CreateIterator();
			}

		#endregion
		#region Functional Interface

		public void AddHTMLSnippet(string strSource)
			{
			_htmlNodeHosted.AddHTMLSnippet(strSource);
			}

		/// <summary>
		/// Forwarded, so a collection under this guest raises its notifications on the hosted
		/// node's root.
		/// </summary>
		public HTMLNodeRoot GetRoot()
			{
			return _htmlNodeHosted.GetRoot();
			}

		public string GetInnerHTML()
			{
			return _htmlNodeHosted.GetInnerHTML();
			}		

		#endregion
		#endregion
		#region IHTMLNode_Int Interface

		/// <summary>
		/// A second attach throws, even from the same collection; the owner must detach first.
		/// </summary>
		void IHTMLNode_Int.OwnerAttatch(HTMLNodeCollection nodeCollectionOwner)
			{
			if (_nodeCollectionOwner == null)
				_nodeCollectionOwner = nodeCollectionOwner;
			else
				throw new ArgumentException("Node already has an owner.");
			}

		/// <summary>
		/// Only the current owning collection may detach the guest.
		/// </summary>
		void IHTMLNode_Int.OwnerDetatch(HTMLNodeCollection nodeCollectionOwner)
			{
			if (nodeCollectionOwner == _nodeCollectionOwner)
				_nodeCollectionOwner = null;
			else
				throw new ArgumentException("Node can only be detached by owner.");
			}

		#endregion
		}
}
