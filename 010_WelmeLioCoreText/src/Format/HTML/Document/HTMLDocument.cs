/*
 * Gives a parsed HTML tree a root that holds a lazily created fact store and raises add and remove
 * notifications for its nodes. It also adds a builder that fills such a tree from a parser and
 * announces build progress. HTMLDocumentBuilder.OnBegin finds the document above its target and
 * swaps in the parser's MetaData store, carrying over any facts already held, before the base
 * builder clears and rebuilds the target. The document's OnNode* methods turn collection changes
 * into events: the two cancellable ones report whether a handler vetoed the change, and a removal
 * also drops the removed element from the fact store.
 */
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Interface;
using WelmeLio.Core.WEB.Markup.HTML.Document.Events;
using WelmeLio.Core.WEB.Markup.HTML.Document.Interface;
using WelmeLio.Core.WEB.Markup.HTML.Meta.Attatched;
using WelmeLio.Core.WEB.Markup.HTML.Document.Navigation;

namespace WelmeLio.Core.WEB.Markup.HTML.Document
{
	public	class	HTMLDocument : HTMLNodeRoot, IFactStore
	{
		/// <summary>
		/// Stays null until MetaData is read or SetMergeMetaData supplies a store, so a document
		/// that never touches metadata allocates none.
		/// </summary>
		private		FactStore	_factStore;

		public	HTMLDocument()
		{
		}

		public	FactStore			MetaData
		{
			get {return (_factStore ?? (_factStore = new FactStore()));}
		}

		/// <summary>
		/// Makes the given store the document's store; facts collected so far are first passed to
		/// it through TransferTo so they stay with the document.
		/// </summary>
		internal		void	SetMergeMetaData(FactStore factStore)
		{
			if(_factStore != null) _factStore.TransferTo(factStore);
			_factStore = factStore;
		}


		#region	Events

		private		event NodeChangeEventCancellableDelegate<HTMLElement>	_evntNodeAdding;
		private		event NodeChangeEventDelegate<IHTMLNode>				_evntNodeAdded;
		private		event NodeChangeEventCancellableDelegate<IHTMLNode>		_evntNodeRemoveing;
		private		event NodeChangeEventDelegate<HTMLElement>				_evntNodeRemoved;

		public		event NodeChangeEventCancellableDelegate<HTMLElement>	NodeAdding
		{
			add { _evntNodeAdding += value;}
			remove { _evntNodeAdding -= value;}
		}
		/// <summary>
		/// Returns true when the addition should be cancelled. Every subscribed handler gets the
		/// same args object, so whichever handler writes Cancel last decides; with no subscribers
		/// the result is false.
		/// </summary>
		protected	internal		virtual		bool		OnNodeAdding(HTMLNodeCollection nodeCollectionSender,HTMLElement htmlElement)
		{
			bool	bCancel=false;
			if(_evntNodeAdding != null)
			{
				NodeChangeEventCancellableEventArgs<HTMLElement>	eventArgs=new NodeChangeEventCancellableEventArgs<HTMLElement>(htmlElement);
				_evntNodeAdding(nodeCollectionSender,eventArgs);
				bCancel=eventArgs.Cancel;
			}
			return	bCancel;
		}

		public		event NodeChangeEventDelegate<IHTMLNode>		NodeAdded
		{
			add { _evntNodeAdded += value;}
			remove { _evntNodeAdded -= value;}
		}
		/// <summary>
		/// Fires after the change with the node's index in the sending collection; there is nothing
		/// to cancel here.
		/// </summary>
		protected	internal		virtual		void		OnNodeAdded(HTMLNodeCollection nodeCollectionSender,int intIndex,IHTMLNode htmlNode)
		{
			if(_evntNodeAdded != null)
			{
				NodeChangeEventEventArgs<IHTMLNode>		eventArgs=new NodeChangeEventEventArgs<IHTMLNode>(intIndex,htmlNode);
				_evntNodeAdded(nodeCollectionSender,eventArgs);
			}
		}

		public		event NodeChangeEventCancellableDelegate<IHTMLNode>		NodeRemoveing
		{
			add { _evntNodeRemoveing += value;}
			remove { _evntNodeRemoveing -= value;}
		}
		/// <summary>
		/// Same veto rule as OnNodeAdding, but the args also carry the index the node holds before
		/// it is removed.
		/// </summary>
		protected	internal		virtual		bool		OnNodeRemoveing(HTMLNodeCollection nodeCollectionSender,int intIndex,IHTMLNode htmlNode)
		{
			bool	bCancel=false;
			if(_evntNodeRemoveing != null)
			{
				NodeChangeEventCancellableEventArgs<IHTMLNode>	eventArgs=new NodeChangeEventCancellableEventArgs<IHTMLNode>(intIndex,htmlNode);
				_evntNodeRemoveing(nodeCollectionSender,eventArgs);
				bCancel=eventArgs.Cancel;
			}
			return	bCancel;
		}

		public		event NodeChangeEventDelegate<HTMLElement>		NodeRemoved
		{
			add { _evntNodeRemoved += value;}
			remove { _evntNodeRemoved -= value;}
		}
		/// <summary>
		/// The fact store is cleaned before handlers run, so a NodeRemoved subscriber already finds
		/// no metadata for the element; a store is not created just for this.
		/// </summary>
		protected	internal		virtual		void		OnNodeRemoved(HTMLNodeCollection nodeCollectionSender,HTMLElement htmlElement)
		{
			if(_factStore != null) _factStore.RemoveItem(htmlElement);
			if(_evntNodeRemoved != null)
			{
				NodeChangeEventEventArgs<HTMLElement>		eventArgs=new NodeChangeEventEventArgs<HTMLElement>(htmlElement);
				_evntNodeRemoved(nodeCollectionSender,eventArgs);
			}
		}

		#endregion
	}

	/// <summary>
	/// Relays the four build hooks of HTMLNodeBuilder as public events, always passing the builder
	/// itself as sender.
	/// </summary>
	public	class		HTMLDocumentBuilder : HTMLNodeBuilder
	{
		private		event NodeActionEventDelegate<IHTMLNode>		_evntBuildStarted;
		private		event NodeActionEventDelegate<IHTMLNode>		_evntBranchEntered;
		private		event NodeActionEventDelegate<IHTMLNode>		_evntBranchExiting;
		private		event NodeActionEventDelegate<IHTMLNode>		_evntBuildComplete;

		/// <summary>
		/// Without a processor, callbacks are not forwarded anywhere; AddHTMLSnippet builds this
		/// way.
		/// </summary>
		public	HTMLDocumentBuilder(HTMLNode nodeTarget) : base(nodeTarget)
		{
		}

		public	HTMLDocumentBuilder(HTMLDocument nodeTarget,IHTMLProcessor htmlProcessor) : base(nodeTarget,htmlProcessor)
		{
		}

		public		event NodeActionEventDelegate<IHTMLNode>		BuildStarted
		{
			add { _evntBuildStarted += value;}
			remove { _evntBuildStarted -= value;}
		}
		protected	override		void		OnBuildStarted(IHTMLNode htmlNode)
		{
			if(_evntBuildStarted != null)
			{
				_evntBuildStarted(this,new NodeActionEventEventArgs<IHTMLNode>(htmlNode));
			}
		}

		public		event NodeActionEventDelegate<IHTMLNode>		BranchEntered
		{
			add { _evntBranchEntered += value;}
			remove { _evntBranchEntered -= value;}
		}
		protected	override		void		OnBranchEntered(IHTMLNode htmlNode)
		{
			if(_evntBranchEntered != null)
			{
				_evntBranchEntered(this,new NodeActionEventEventArgs<IHTMLNode>(htmlNode));
			}
		}

		public		event NodeActionEventDelegate<IHTMLNode>		BranchExiting
		{
			add { _evntBranchExiting += value;}
			remove { _evntBranchExiting -= value;}
		}
		protected	override		void		OnBranchExiting(HTMLNode htmlNode)
		{
			if(_evntBranchExiting != null)
			{
				_evntBranchExiting(this,new NodeActionEventEventArgs<IHTMLNode>(htmlNode));
			}
		}

		public		event NodeActionEventDelegate<IHTMLNode>		BuildComplete
		{
			add { _evntBuildComplete += value;}
			remove { _evntBuildComplete -= value;}
		}
		protected	override		void		OnBuildComplete(HTMLNode htmlNode)
		{
			if(_evntBuildComplete != null)
			{
				_evntBuildComplete(this,new NodeActionEventEventArgs<IHTMLNode>(htmlNode));
			}
		}

		public	override	void		OnBegin(IHTMLParser htmlParser)
		{
			// The target may be any node, so the document is found by walking up to its root; a
			// target outside an HTMLDocument skips the metadata step.
			HTMLDocument	document=TargetNode.GetRoot() as HTMLDocument;

			if(document != null)
			{
				// Runs before base.OnBegin clears the target's children and forwards to the
				// downstream processor, so the parser's store is in place for the whole build.
				document.SetMergeMetaData(htmlParser.MetaData);
			}
			base.OnBegin(htmlParser);
		}

		public override void OnEnd(IHTMLParser htmlParser)
		{
			base.OnEnd(htmlParser);
		}
	}
}
