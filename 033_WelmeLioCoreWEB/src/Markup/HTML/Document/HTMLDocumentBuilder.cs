/*
 * Builds an HTML node tree and reports its progress as events. Each build hook it overrides from
 * HTMLNodeBuilder raises a matching public event that carries the node involved, with the builder
 * as sender. Subscribers attach through the four event accessors, which keep handlers in private
 * event fields. When parsing begins, parser metadata is merged into the root document before the
 * base builder does its own start-up work.
 */
using WelmeLio.Core.WEB.Markup.HTML.Document.Events;
using WelmeLio.Core.WEB.Markup.HTML.Document.Interface;
using WelmeLio.Core.WEB.Markup.HTML.Interface;

namespace WelmeLio.Core.WEB.Markup.HTML.Document
{
    public class HTMLDocumentBuilder : HTMLNodeBuilder
    {
        /// <summary>
        /// These fields hold the handlers for the public events below. Each stays null until a
        /// handler is added, and the raising methods check for that before invoking.
        /// </summary>
        private event NodeActionEventDelegate<IHTMLNode> _evntBuildStarted;
        private event NodeActionEventDelegate<IHTMLNode> _evntBranchEntered;
        private event NodeActionEventDelegate<IHTMLNode> _evntBranchExiting;
        private event NodeActionEventDelegate<IHTMLNode> _evntBuildComplete;

        /// <summary>
        /// This constructor accepts any node, so the target's root may not be an HTMLDocument; in
        /// that case OnBegin skips the metadata merge.
        /// </summary>
        public HTMLDocumentBuilder(HTMLNode nodeTarget) : base(nodeTarget)
        {
            
        }

        public HTMLDocumentBuilder(HTMLDocument nodeTarget, IHTMLProcessor htmlProcessor) : base(nodeTarget, htmlProcessor)
        {
        }

        public event NodeActionEventDelegate<IHTMLNode> BuildStarted
        {
            add
            {
                this._evntBuildStarted += value;
            }
            remove
            {
                this._evntBuildStarted -= value;
            }
        }
        protected override void OnBuildStarted(IHTMLNode htmlNode)
        {
            if (this._evntBuildStarted != null)
            {
                this._evntBuildStarted(this, new NodeActionEventEventArgs<IHTMLNode>(htmlNode));
            }
        }

        public event NodeActionEventDelegate<IHTMLNode> BranchEntered
        {
            add
            {
                this._evntBranchEntered += value;
            }
            remove
            {
                this._evntBranchEntered -= value;
            }
        }

        protected override void OnBranchEntered(IHTMLNode htmlNode)
        {
            if (this._evntBranchEntered != null)
            {
                this._evntBranchEntered(this, new NodeActionEventEventArgs<IHTMLNode>(htmlNode));
            }
        }

        public event NodeActionEventDelegate<IHTMLNode> BranchExiting
        {
            add
            {
                this._evntBranchExiting += value;
            }
            remove
            {
                this._evntBranchExiting -= value;
            }
        }

        /// <summary>
        /// This hook and OnBuildComplete receive an HTMLNode, which is wrapped in event args typed
        /// as IHTMLNode, so handlers get the same type as for the other two events.
        /// </summary>
        protected override void OnBranchExiting(HTMLNode htmlNode)
        {
            if (this._evntBranchExiting != null)
            {
                this._evntBranchExiting(this, new NodeActionEventEventArgs<IHTMLNode>(htmlNode));
            }
        }

        public event NodeActionEventDelegate<IHTMLNode> BuildComplete
        {
            add
            {
                this._evntBuildComplete += value;
            }
            remove
            {
                this._evntBuildComplete -= value;
            }
        }

        protected override void OnBuildComplete(HTMLNode htmlNode)
        {
            if (this._evntBuildComplete != null)
            {
                this._evntBuildComplete(this, new NodeActionEventEventArgs<IHTMLNode>(htmlNode));
            }
        }

        public override void OnBegin(IHTMLParser htmlParser)
        {
            // The root is checked, not the target itself, so a builder aimed at a nested node
            // still merges metadata into the enclosing document.
            HTMLDocument objHTMLDocument = this.TargetNode.GetRoot() as HTMLDocument;
            if(objHTMLDocument != null)
            {
                objHTMLDocument.SetMergeMetaData(htmlParser.MetaData);
            }
            // Merging happens before the base call, so the document already holds the parser
            // metadata when the base begin logic runs.
            base.OnBegin(htmlParser);
        } 
        
        public override void OnEnd(IHTMLParser htmlParser)
        {
             
            base.OnEnd(htmlParser);
        }
    }
}
