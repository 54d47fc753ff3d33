/*
 * Turns the parser's callback stream into a tree under a target node while passing every callback
 * on to an optional downstream processor. A cursor, _nodeCurrent, marks the node that receives new
 * children. OnBegin clears the target and puts the cursor on it, open tags that expect a close
 * move it down, matching close tags move it back up, and OnEnd clears it. Tree building happens
 * only while the cursor is set; callbacks outside OnBegin and OnEnd are only forwarded.
 */
using WelmeLio.Core.WEB.Markup.HTML.Document.Interface;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Common;
using WelmeLio.Core.WEB.Markup.HTML.Interface;

namespace WelmeLio.Core.WEB.Markup.HTML.Document
{
	public	class	HTMLNodeBuilder : IHTMLProcessor
	{
		private readonly	HTMLNode		_nodeTarget;
		private readonly	IHTMLProcessor	_htmlProcessor;

		private				HTMLNode		_nodeCurrent;

		public	HTMLNodeBuilder(HTMLNode nodeTarget)
		{
			_nodeTarget=nodeTarget;
			_htmlProcessor=null;
		}

		public	HTMLNodeBuilder(HTMLNode nodeTarget,IHTMLProcessor htmlProcessor)
		{
			_nodeTarget=nodeTarget;
			_htmlProcessor=htmlProcessor;
		}

		public		IHTMLProcessor		Output
		{
			get {return _htmlProcessor;}
		}

		public		HTMLNode			Document
		{
			get {return _nodeTarget;}
		}

		protected	HTMLNode			TargetNode
		{
			get {return _nodeTarget;}
		}

		protected	virtual		void		OnBuildStarted(IHTMLNode htmlNode)
		{
		}

		protected	virtual		void		OnBranchEntered(IHTMLNode htmlNode)
		{
		}

		protected	virtual		void		OnBranchExiting(HTMLNode htmlNode)
		{
		}

		protected	virtual		void		OnBuildComplete(HTMLNode htmlNode)
		{
		}

		public virtual void OnBegin(IHTMLParser htmlParser)
		{
			_nodeTarget.Children.Clear();
			_nodeCurrent=_nodeTarget;
			OnBuildStarted(_nodeCurrent);

			if(_htmlProcessor != null) _htmlProcessor.OnBegin(htmlParser);
		}

		public virtual void OnEnd(IHTMLParser htmlParser)
		{
			// Passes the cursor, which is the target only if every opened branch was closed.
			OnBuildComplete(_nodeCurrent);
			_nodeCurrent=null;

			if(_htmlProcessor != null) _htmlProcessor.OnEnd(htmlParser);
		}

		public	void	OnOpenTag(IHTMLParser htmlParser,HTMLElementOpen elementOpen,bool bSingle)
		{
			if(_nodeCurrent != null)
			{
				// Every open tag becomes a child; the cursor descends only when the tag is not
				// self-closed and its name normally takes a close tag, so void elements stay
				// leaves.
				HTMLNode	nodeNext=_nodeCurrent.Children.Add(elementOpen) as HTMLNode;

				if(nodeNext != null && !bSingle)
				{
					if(TagFormat.HasClose(elementOpen.NameID))
					{
						_nodeCurrent=nodeNext;
						OnBranchEntered(_nodeCurrent);
					}
				}
			}
			if(_htmlProcessor != null) _htmlProcessor.OnOpenTag(htmlParser,elementOpen,bSingle);
		}

		public	void	OnTextBlock(IHTMLParser htmlParser,HTMLElementText elementText)
		{
			if(_nodeCurrent != null) _nodeCurrent.Children.Add(elementText);
			if(_htmlProcessor != null) _htmlProcessor.OnTextBlock(htmlParser,elementText);
		}

		public	void	OnCloseTag(IHTMLParser htmlParser,HTMLElementClose elementClose)
		{
			if(_nodeCurrent != null)
			{
				IHTMLNode	nodeMatch;

				// Searches from the current node upward for the nearest open tag with the same
				// name; a stray close tag with no match below the target is ignored.
				nodeMatch=_nodeCurrent.PathFind(nd => nd.Element.NameID==elementClose.NameID,true);
				// When the match is an outer branch, the cursor jumps to its parent and the inner
				// branches left open get no close element. For example, a </p> arriving while the
				// cursor is on an unclosed <b> inside <p> closes p and moves to p's parent.
				if(nodeMatch != null && IsBelowTarget(nodeMatch))
				{
					nodeMatch.CloseElement=elementClose;
					// Receives the cursor node, which may be an inner unclosed branch rather than
					// the matched one.
					OnBranchExiting(_nodeCurrent);
					_nodeCurrent=nodeMatch.Parent as HTMLNode;
				}
			}
			if(_htmlProcessor != null) _htmlProcessor.OnCloseTag(htmlParser,elementClose);
		}

		/// <summary>
		/// Checks the chain from the cursor up to but excluding the target, so a close tag matching
		/// the target itself or anything above it is ignored and the cursor never leaves the
		/// target's subtree.
		/// </summary>
		private	bool	IsBelowTarget(IHTMLNode htmlNode)
		{
			for(IHTMLNode nd=_nodeCurrent; nd != null && nd != _nodeTarget; nd=nd.Parent)
			{
				if(nd == htmlNode) return true;
			}
			return false;
		}

		/// <summary>
		/// Directives and comments are added as children like text, which keeps them in document
		/// order among their siblings.
		/// </summary>
		public	void	OnDirective(IHTMLParser htmlParser,HTMLElementText elementText)
		{
			if(_nodeCurrent != null)	_nodeCurrent.Children.Add(elementText);
			if(_htmlProcessor != null) _htmlProcessor.OnDirective(htmlParser,elementText);
		}

		public	void	OnComment(IHTMLParser htmlParser,HTMLElementText elementText)
		{
			if(_nodeCurrent != null)	_nodeCurrent.Children.Add(elementText);
			if(_htmlProcessor != null) _htmlProcessor.OnComment(htmlParser,elementText);
		}
	}
}
