/*
 * Represents one position in the HTML tree: a node wraps one open, text or other non-closing
 * element, points back to the collection that owns it, and lazily holds its own child collection
 * when it may contain children. A matching close element is stored on the open node, not kept as a
 * separate node. Navigation works over branch nodes, whose element is an open tag: paths are built
 * and followed as TagID sequences parsed by the root's TagCache, and upward searches skip text and
 * element-less nodes. Ownership is set and cleared through IHTMLNode_Int, which refuses to attach
 * a node that already has an owner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.ML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Constant;
using System.IO;
using WelmeLio.Core.WEB.Markup.HTML.Document.Interface;
using WelmeLio.Core.WEB.Markup.HTML.Document.Navigation;
using WelmeLio.Core.WEB.Markup.HTML.Parsing;

namespace WelmeLio.Core.WEB.Markup.HTML.Document
{
	public	class	HTMLNode : IEnumerable<HTMLElement>, IHTMLNode, IHTMLNode_Int
	{
		private					HTMLNodeCollection		_nodeCollectionOwner;
		private				HTMLNodeCollection		_nodesChildren;
		/// <summary>
		/// Null only for element-less nodes made through the protected constructor, such as a root;
		/// such a node is a container but never a branch.
		/// </summary>
		private		readonly	HTMLElement				_htmlElement;
		private					HTMLElementClose		_htmlElementClose;

		protected	HTMLNode()
		{
			_htmlElement=null;
		}

		/// <summary>
		/// Close tags are refused because they are recorded on the opening node through
		/// CloseElement.
		/// </summary>
		internal	HTMLNode(HTMLElement htmlElement)
		{
			if(htmlElement.Structure == StructureType.TagClose) throw new ArgumentException("Cannot create a node for a close tag.");
			_htmlElement=htmlElement;
		}

		public		IHTMLNode				Parent						{ get { return _nodeCollectionOwner == null ?  null : _nodeCollectionOwner.Owner; } }
		public		HTMLNodeCollection		Owner						{ get { return _nodeCollectionOwner; } }
		/// <summary>
		/// Created on first access only for containers, meaning element-less nodes or open tags;
		/// for any other node this returns null, while ChildCount and HasChildren read the field
		/// without creating it.
		/// </summary>
		public		HTMLNodeCollection		Children					{ get { return _nodesChildren == null && _IsContainer(_htmlElement) ? _nodesChildren=new HTMLNodeCollection(this) : _nodesChildren; } }
		public		HTMLElement				Element						{ get { return _htmlElement; } }
		public		HTMLElementOpen			OpenElement					{ get { return _htmlElement == null ? null : (_htmlElement.Structure | StructureType.TagOpen) == 0 ? null : _htmlElement as HTMLElementOpen; } }
		public		HTMLElementOpen			BranchElement				{ get { return _htmlElement == null ? null : _htmlElement.Structure != StructureType.TagOpen  ? null : _htmlElement as HTMLElementOpen; } }
		/// <summary>
		/// The setter stores only on open-tag nodes and otherwise ignores the value silently; null
		/// clears it, and a close tag whose NameID differs from the open tag's throws.
		/// </summary>
		public		HTMLElementClose		CloseElement				{ get { return _htmlElement == null ? null : _htmlElement.Structure != StructureType.TagOpen  ? null : _htmlElementClose; } set { if(_htmlElement != null && _htmlElement.Structure == StructureType.TagOpen) { if(value != null && value.NameID != _htmlElement.NameID) throw new ArgumentException("Close tag does not match open tag.");_htmlElementClose=value;} } }
		/// <summary>
		/// Counts the ancestors reached through Parent, so a node with no owner has depth 0 and a
		/// node directly in a parentless node's collection has depth 1.
		/// </summary>
		public		int						Depth						{ get { IHTMLNode	nodeParent=Parent; int intDepth=0; while(nodeParent != null) { intDepth++; nodeParent=nodeParent.Parent;} return intDepth; } }
		public		string					Path						{ get { return GetPath(); } }
		public		bool					IsBranch					{ get { return _htmlElement == null ? false : _htmlElement.Structure == StructureType.TagOpen; } }
		/// <summary>
		/// Non-zero only for Text elements; comments and directives report 0.
		/// </summary>
		public		int						ContentSize					{ get { return _htmlElement == null ? 0 : _htmlElement.Structure == StructureType.Text ? _htmlElement.ContentSize : 0; } }
		public		int						ChildCount					{ get { return _nodesChildren == null ? 0 : _nodesChildren.Count; } }
		public		bool					HasChildren					{ get { return _nodesChildren == null ? false : _nodesChildren.Count == 0 ? false : true; } }

		public	IEnumerator<HTMLElement>		GetEnumerator()
		{
			return new ElementEnumerator(this);
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return new ElementEnumerator(this);
		}

		/// <summary>
		/// Walks from this node up to the top, pushing the NameID of every branch node, then pops
		/// so the outermost tag comes first. For a text node inside body inside html, the text node
		/// is skipped and two IDs are pushed, written in html then body order with '/' between
		/// them. A node with no branch at or above it yields an empty string.
		/// </summary>
		public	string					GetPath()
		{
			StringBuilder	stringBuilder=new StringBuilder();
			Stack<TagID>	tagIDsReverse=new Stack<TagID>();

			IHTMLNode	node=this;
			while(node != null)
			{
				if(_IsBranch(node.Element)) tagIDsReverse.Push(node.Element.NameID);
				node=node.Parent;
			}
			
			while(tagIDsReverse.Count > 0)
			{
				if(stringBuilder.Length > 0) stringBuilder.Append('/');
				stringBuilder.Append(tagIDsReverse.Pop());
			}

			return	stringBuilder.ToString();
		}

		/// <summary>
		/// Descends one segment at a time from this node, taking the first child with each TagID.
		/// It returns null as soon as a segment has no match, and returns this node unchanged when
		/// there is no root to parse the path or the path has no segments.
		/// </summary>
		public	IHTMLNode				GotoPath(string strPath)
		{
			IHTMLNode		nodeCurrent=this;
			HTMLNodeRoot	root=GetRoot();

			if(root != null)
			{
				TagID[]				tagIDs=root.TagCache.ParsePath(strPath).ToArray();

				for(int intIndex=0;intIndex < tagIDs.Length;intIndex++)
				{
					nodeCurrent=nodeCurrent.Children.FindFirst(tagIDs[intIndex]);

					if(nodeCurrent == null) break;
				}
			}

			return	nodeCurrent;
		}

		/// <summary>
		/// Walks like GotoPath but resolves each segment through FindAdd with false instead of
		/// FindFirst; the loop stops early only if that call returns null.
		/// </summary>
		public	IHTMLNode				AddPath(string strPath)
		{
			IHTMLNode		nodeCurrent=this;
			HTMLNodeRoot	root=GetRoot();

			if(root != null)
			{
				TagID[]				tagIDs=root.TagCache.ParsePath(strPath).ToArray();

				for(int intIndex=0;intIndex < tagIDs.Length;intIndex++)
				{
					nodeCurrent=nodeCurrent.Children.FindAdd(tagIDs[intIndex],false);

					if(nodeCurrent == null) break;
				}
			}

			return	nodeCurrent;
		}

		/// <summary>
		/// Returns the nearest branch at or above the start for which the filter holds, or null;
		/// the filter is never called on text or element-less nodes.
		/// </summary>
		public	IHTMLNode				PathFind(System.Func<IHTMLNode,bool> funcFilter,bool bIncludeThis)
		{
			IHTMLNode	htmlNode;

			for(htmlNode=bIncludeThis ? this : Parent;htmlNode != null;htmlNode=htmlNode.Parent)
			{
				if(_IsBranch(htmlNode.Element) && funcFilter(htmlNode)) return htmlNode;
			}
			return	null;
		}

		/// <summary>
		/// Lazily yields branch ancestors, nearest first; nothing is walked until the result is
		/// enumerated, so tree changes made in between are seen.
		/// </summary>
		public	IEnumerable<IHTMLNode>		PathIterate(bool bIncludeThis)
		{
			IHTMLNode	treeLeaf;

			for(treeLeaf=bIncludeThis ? this : Parent;treeLeaf != null;treeLeaf=treeLeaf.Parent)
			{
				if(_IsBranch(treeLeaf.Element)) yield return treeLeaf;
			}
		}

		public	IEnumerable<IHTMLNode>		PathIterate(System.Func<IHTMLNode,bool> funcFilter,bool bIncludeThis)
		{
			IHTMLNode	treeLeaf;

			for(treeLeaf=bIncludeThis ? this : Parent;treeLeaf != null;treeLeaf=treeLeaf.Parent)
			{
				if(_IsBranch(treeLeaf.Element) && funcFilter(treeLeaf)) yield return treeLeaf;
			}
		}

		public	HTMLNodeIterator		CreateIterator()
		{
			return	new HTMLNodeIterator(this);
		}

		/// <summary>
		/// A new parser and a builder with no downstream processor build the snippet under this
		/// node; since HTMLNodeBuilder.OnBegin clears the target's children, existing content is
		/// replaced whenever the parser calls it.
		/// </summary>
		public	void		AddHTMLSnippet(string strSource)
		{
			HTMLParser			htmlParser=new HTMLParser();
			HTMLDocumentBuilder	htmlBuilder=new HTMLDocumentBuilder(this);

			htmlParser.ProcessSource(strSource,htmlBuilder);
		}

		/// <summary>
		/// Formats this subtree by pumping an iterator into an HTMLFormatter; OnBegin, the pump and
		/// OnEnd run in that order inside the writer's lifetime, and the StringBuilder stays
		/// readable after the writer is disposed.
		/// </summary>
		public	string		GetInnerHTML()
		{
			StringBuilder		stringBuilder=new StringBuilder();
			HTMLNodeIterator	htmlIterator=new HTMLNodeIterator(this);

			using(StringWriter stringWriter=new StringWriter(stringBuilder))
			{
				Formatting.HTMLFormatter	htmlFormatter=new Formatting.HTMLFormatter(stringWriter);

				htmlFormatter.OnBegin(htmlIterator);
				htmlIterator.PumpProcessor(htmlFormatter,null);
				htmlFormatter.OnEnd(htmlIterator);
			}

			return	stringBuilder.ToString();
		}

		/// <summary>
		/// Starts with this node itself; returns null when no node up the chain is an HTMLNodeRoot.
		/// </summary>
		public	HTMLNodeRoot			GetRoot()
		{
			IHTMLNode	nodeRoot=this;

			while(nodeRoot != null && !(nodeRoot is HTMLNodeRoot)) nodeRoot=nodeRoot.Parent;
			return	nodeRoot as HTMLNodeRoot;
		}

		public	override	string	ToString()
		{
			return	_htmlElement.ToString();
		}

		/// <summary>
		/// Throws if the node is already owned, so it must be detached from its old collection
		/// before another can take it.
		/// </summary>
		void	IHTMLNode_Int.OwnerAttatch(HTMLNodeCollection nodeCollectionOwner)
		{
			if(_nodeCollectionOwner == null) _nodeCollectionOwner=nodeCollectionOwner;
			else throw new ArgumentException("Node already has an owner.");
		}

		/// <summary>
		/// Only the current owner may detach; any other collection throws and leaves the owner in
		/// place.
		/// </summary>
		void	IHTMLNode_Int.OwnerDetatch(HTMLNodeCollection nodeCollectionOwner)
		{
			if(nodeCollectionOwner == _nodeCollectionOwner) _nodeCollectionOwner=null;
			else throw new ArgumentException("Node can only be detached by owner.");
		}

		private		bool	_IsBranch(HTMLElement htmlElement)
		{
			return	htmlElement == null ? false : htmlElement.Structure == StructureType.TagOpen;
		}

		/// <summary>
		/// Differs from _IsBranch only for a null element: element-less nodes may hold children but
		/// are left out of paths and upward searches.
		/// </summary>
		private		bool	_IsContainer(HTMLElement htmlElement)
		{
			return	htmlElement == null ? true : htmlElement.Structure == StructureType.TagOpen;
		}
	}
}
