/*
 * Holds the ordered child nodes of one owner node and routes every change through the owner's root
 * document. Each add or insert wraps the element in a new HTMLNode, or an existing node in an
 * HTMLNodeGuest. It first asks the document whether to cancel, then inserts, attaches ownership
 * and raises the added notification. Removals ask first, then detach, remove and notify. When the
 * owner's root is not an HTMLDocument, nothing is cancelled and no notifications are raised.
 * HTMLNodeRoot lazily builds a tag cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using WelmeLio.Core.Shared;
using WelmeLio.Core.WEB.Markup.HTML.Constant;
using WelmeLio.Core.WEB.Markup.HTML.Document.Events;
using WelmeLio.Core.WEB.Markup.HTML.Document.Interface;
using WelmeLio.Core.WEB.Markup.HTML.Document.Navigation;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.ML.Elements;

namespace WelmeLio.Core.WEB.Markup.HTML.Document
{
	public class HTMLNodeCollection
	{
		private readonly IHTMLNode _nodeOwner;
		private readonly List<IHTMLNode> _listNodes = new List<IHTMLNode>();

		internal HTMLNodeCollection(IHTMLNode nodeOwner)
			{
			_nodeOwner = nodeOwner;
			}

		public IHTMLNode Owner
			{
			get { return _nodeOwner; }
			}

		public int Count
			{
			get { return _listNodes.Count; }
			}

		public IHTMLNode this[int intIndex]
			{
			get
				{
				return _listNodes[intIndex];
				}
			}

		#region Enumeration

		public IEnumerator<IHTMLNode> GetEnumerator()
			{
			return _listNodes.GetEnumerator();
			}

		#endregion
		#region Adding

		/// <summary>
		/// bSingle selects a self-closing element; otherwise an open tag is created that expects
		/// children.
		/// </summary>
		public IHTMLNode Add(TagID tagId, bool bSingle)
			{
			HTMLElement htmlElement = new HTMLElementOpen(bSingle ? StructureType.TagSingle : StructureType.TagOpen, tagId);
			return this.Add(htmlElement);
			}

		/// <summary>
		/// Returns the first direct child with this tag whatever its bSingle form, and creates one
		/// only when none exists. The result is null if the document cancels the add.
		/// </summary>
		public IHTMLNode FindAdd(TagID tagId, bool bSingle)
			{
			IHTMLNode nodeFind = this.FindFirst(tagId);
			if (nodeFind == null)
				{
				HTMLElement htmlElement = new HTMLElementOpen(bSingle ? StructureType.TagSingle : StructureType.TagOpen, tagId);
				nodeFind = this.Add(htmlElement);
				}
			return nodeFind;
			}

		/// <summary>
		/// Create a node for this element and adds it.
		/// </summary>
		public IHTMLNode Add(HTMLElement htmlElement)
			{
			// _NodeAdding returns true to cancel; the list is then left unchanged and null is
			// returned.
			if (_NodeAdding(htmlElement) == false)
				{
				IHTMLNode htmlNode = new HTMLNode(htmlElement);

				_listNodes.Add(htmlNode);

				// Ownership is attached only after the node is in the list, so the added
				// notification sees a complete state.
				this._NodeAttatch(htmlNode);
				// The reported index is the new last slot: a collection of 3 reports 3.
				this._NodeAdded(_listNodes.Count - 1, htmlNode);

				return htmlNode;
				}

			return null;
			}

		#endregion
		#region Inserting

		public IHTMLNode Insert(int intIndex, TagID tagId, bool bSingle)
			{
			HTMLElement htmlElement = new HTMLElementOpen(bSingle ? StructureType.TagSingle : StructureType.TagOpen, tagId);
			return this.Insert(intIndex, htmlElement);
			}

		public IHTMLNode Insert(int intIndex, HTMLElement htmlElement)
			{
			if (_NodeAdding(htmlElement) == false)
				{
				IHTMLNode htmlNode = new HTMLNode(htmlElement);

				// intIndex must lie between 0 and Count, as List.Insert requires.
				_listNodes.Insert(intIndex, htmlNode);

				this._NodeAttatch(htmlNode);
				this._NodeAdded(intIndex, htmlNode);
				return htmlNode;
				}

			return null;
			}

		#endregion
		#region Add Guest

		/// <summary>
		/// Create a node for this node and adds it.
		/// </summary>
		public IHTMLNode AddGuest(IHTMLNode htmlNode)
			{
			// The guest wraps an existing node, so that node can appear here while keeping its own
			// owner; the cancel check uses the hosted node's element.
			if (_NodeAdding(htmlNode.Element) == false)
				{
				IHTMLNode htmlNodeGuest = new HTMLNodeGuest(htmlNode);

				_listNodes.Add(htmlNodeGuest);

				this._NodeAttatch(htmlNodeGuest);
				this._NodeAdded(_listNodes.Count - 1, htmlNodeGuest);

				return htmlNodeGuest;
				}

			return null;
			}

		/// <summary>
		/// Create a node for this node and adds it.
		/// </summary>
		public IHTMLNode InsertGuest(int intIndex, HTMLNode htmlNode)
			{
			if (_NodeAdding(htmlNode.Element) == false)
				{
				IHTMLNode htmlNodeGuest = new HTMLNodeGuest(htmlNode);

				_listNodes.Insert(intIndex, htmlNodeGuest);

				this._NodeAttatch(htmlNodeGuest);
				this._NodeAdded(intIndex, htmlNodeGuest);

				return htmlNodeGuest;
				}

			return null;
			}

		#endregion
		#region Removing

		public void Remove(HTMLElement htmlElement)
			{
			// Every node holding this element is removed. The index advances on a mismatch or a
			// cancelled removal, so after a removal the next node is tested in the same slot.
			for (int intIndex = 0; intIndex < _listNodes.Count; )
				{
				if (_listNodes[intIndex].Element == htmlElement)
					{
					IHTMLNode node = _listNodes[intIndex];

					// A removal cancelled by the document leaves the node in place.
					if (this._NodeRemoveing(intIndex, node) == false)
						{
						this._NodeDetatch(node);

						_listNodes.RemoveAt(intIndex);

						this._NodeRemoved(node.Element);
						}
					else
						intIndex++;
					}
				else
					intIndex++;
				}
			}

		public void Remove(IHTMLNode htmlNode)
			{
			// Only the first occurrence is removed; a node that is not present is ignored
			// silently.
			int intIndex = _listNodes.IndexOf(htmlNode);
			if (intIndex != -1)
				{
				if (this._NodeRemoveing(intIndex, htmlNode) == false)
					{
					this._NodeDetatch(htmlNode);

					_listNodes.RemoveAt(intIndex);

					this._NodeRemoved(htmlNode.Element);
					}
				}
			}

		public void RemoveAt(int intIndex)
			{
			// An out-of-range index throws here, before any notification is raised.
			IHTMLNode nodeRemove = _listNodes[intIndex];

			if (this._NodeRemoveing(intIndex, nodeRemove) == false)
				{
				this._NodeDetatch(nodeRemove);

				_listNodes.RemoveAt(intIndex);

				this._NodeRemoved(nodeRemove.Element);
				}
			}

		/// <summary>
		/// Reorders the node without raising notifications or changing ownership; a node that is
		/// not present is ignored.
		/// </summary>
		public void MoveTop(IHTMLNode htmlNode)
			{
			int intIndex = _listNodes.IndexOf(htmlNode);
			if (intIndex != -1)
				{
				_listNodes.RemoveAt(intIndex);
				_listNodes.Insert(0, htmlNode);
				}
			}

		/// <summary>
		/// Every node is detached, but no removing or removed notifications are raised, so a clear
		/// cannot be cancelled.
		/// </summary>
		public void Clear()
			{
			foreach (IHTMLNode htmlNode in _listNodes)
				this._NodeDetatch(htmlNode);
			_listNodes.Clear();
			}

		#endregion

		public IHTMLNode FindFirst(TagID tagId)
			{
			// Searches direct children only, in list order.
			int intLinkIndex = this.IndexOf(nd => nd.Element.NameID == tagId);
			if (intLinkIndex != -1)
				return _listNodes[intLinkIndex];

			return null;
			}

		public IHTMLNode FindFirst(Predicate<IHTMLNode> predMatch)
			{
			int intLinkIndex = this.IndexOf(predMatch);
			if (intLinkIndex != -1)
				return _listNodes[intLinkIndex];

			return null;
			}

		public int IndexOf(Predicate<IHTMLNode> predMatch)
			{
			for (int intIndex = 0; intIndex < _listNodes.Count; intIndex++)
				{
				if (predMatch(_listNodes[intIndex]))
					return intIndex;
				}
			return -1;
			}

		#region Ownership

		private void _NodeAttatch(IHTMLNode htmlNode)
			{
			IHTMLNode_Int htmlNode_Int = htmlNode as IHTMLNode_Int;
			if (htmlNode_Int != null)
				htmlNode_Int.OwnerAttatch(this);
			}

		private void _NodeDetatch(IHTMLNode htmlNode)
			{
			IHTMLNode_Int htmlNode_Int = htmlNode as IHTMLNode_Int;
			if (htmlNode_Int != null)
				htmlNode_Int.OwnerDetatch(this);
			}

		#endregion
		#region Events

		/// <summary>
		/// Returns true when the document cancels the add; without a document the add always
		/// proceeds.
		/// </summary>
		private bool _NodeAdding(HTMLElement htmlElement)
			{
			HTMLDocument htmlDocument = this._nodeOwner.GetRoot() as HTMLDocument;
			if (htmlDocument != null)
				return htmlDocument.OnNodeAdding(this, htmlElement);

			return false;
			}

		private void _NodeAdded(int intIndex, IHTMLNode htmlNode)
			{
			HTMLDocument htmlDocument = this._nodeOwner.GetRoot() as HTMLDocument;
			if (htmlDocument != null)
				htmlDocument.OnNodeAdded(this, intIndex, htmlNode);
			}

		/// <summary>
		/// Same convention as _NodeAdding: true cancels the removal.
		/// </summary>
		private bool _NodeRemoveing(int intIndex, IHTMLNode htmlNode)
			{
			HTMLDocument htmlDocument = this._nodeOwner.GetRoot() as HTMLDocument;
			if (htmlDocument != null)
				return htmlDocument.OnNodeRemoveing(this, intIndex, htmlNode);

			return false;
			}

		private void _NodeRemoved(HTMLElement htmlElement)
			{
			HTMLDocument htmlDocument = this._nodeOwner.GetRoot() as HTMLDocument;
			if (htmlDocument != null)
				htmlDocument.OnNodeRemoved(this, htmlElement);
			}

		#endregion
	}

	/// <summary>
	/// Tree root whose tag cache is shared by the document built under it.
	/// </summary>
	public class HTMLNodeRoot : HTMLNode
		{
		#region Member Data

		private EnumCache<TagID> _tagIDCache;

		#endregion

		public HTMLNodeRoot()
			{

			}

		public EnumCache<TagID> TagCache
			{
			// The cache is created on first read and reused afterwards.
			get { return _tagIDCache ?? (_tagIDCache = new EnumCache<TagID>(TagID.Unknown, 25)); }
			}

		}
}
